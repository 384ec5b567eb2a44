using FFmpeg.AutoGen.Abstractions;
using System;
using System.Runtime.InteropServices;
using static FFmpeg.AutoGen.Abstractions.ffmpeg;

namespace Albevan.FFMPEG
{
    /// <summary>
    /// Converts frames of one pixel size and format into another with swscale. The returned frame
    /// points into a buffer owned by this instance and is overwritten by the next Convert.
    /// </summary>
    public sealed class AVPixelFormatConverter : IDisposable
    {
        /// <summary>
        /// Makes sure the buffer and context are freed once, whether by Dispose or by the
        /// finalizer.
        /// </summary>
        private bool isDisposed = false;
        private readonly AVPixelSize _srcSize;
        private readonly AVPixelSize _dstSize;
        private readonly AVPixelFormat _dstFormat;
        private readonly IntPtr _convertedFrameBufferPtr;
        private readonly byte_ptr4 _dstData;
        private readonly int4 _dstLinesize;
        private readonly unsafe SwsContext* _pConvertContext;
        /// <summary>
        /// Frees the native memory if Dispose is never called.
        /// </summary>
        ~AVPixelFormatConverter()
        {
            Disposing(false);
        }
        public unsafe AVPixelFormatConverter(AVPixelSize srcSize, AVPixelFormat srcFormat, AVPixelSize dstSize, AVPixelFormat dstFormat)
        {
            _srcSize = srcSize;
            _dstSize = dstSize;
            _dstFormat = dstFormat;
            // Sizes and formats are fixed here. Frames of another size or format need a new
            // converter.
            _pConvertContext = sws_getContext(srcSize.Width, srcSize.Height, srcFormat, dstSize.Width, dstSize.Height, dstFormat, (int)SwsFlags.SWS_FAST_BILINEAR, null, null, null);
            if (_pConvertContext == null)
            {
                throw new InvalidOperationException("Could not initialize the conversion context.");
            }
            // Alignment 1 means rows have no padding, so the size is exact. For example, 640x480
            // BGR24 gives 640*3*480 = 921600 bytes.
            var convertedFrameBufferSize = av_image_get_buffer_size(dstFormat, dstSize.Width, dstSize.Height, 1).ThrowExceptionIfError();
            // Unmanaged memory that the GC does not track. It is freed only in Disposing.
            _convertedFrameBufferPtr = Marshal.AllocHGlobal(convertedFrameBufferSize);
            var dstData = new byte_ptr4();
            var dstLinesize = new int4();
            // Fills up to four plane pointers and line sizes, all pointing into the single buffer.
            av_image_fill_arrays(ref dstData, ref dstLinesize, (byte*)_convertedFrameBufferPtr, dstFormat, dstSize.Width, dstSize.Height, 1).ThrowExceptionIfError();
            _dstData = dstData;
            _dstLinesize = dstLinesize;
        }
        /// <summary>
        /// The source frame's planes and line sizes are read for the whole source height.
        /// </summary>
        public unsafe AVFrame Convert(AVFrame sourceFrame)
        {
            // Converts the whole frame as one slice from row 0 to the source height. The source
            // must match the constructor's size and format.
            sws_scale(_pConvertContext, sourceFrame.data, sourceFrame.linesize, 0, _srcSize.Height, _dstData, _dstLinesize).ThrowExceptionIfError();
            // AVFrame holds eight planes, so the four used ones are copied and the rest stay zero.
            var data = new byte_ptr8();
            data.UpdateFrom(_dstData);
            var linesize = new int8();
            linesize.UpdateFrom(_dstLinesize);
            // The frame does not own its data. It stays valid only until the next Convert or
            // Dispose, so use it from one caller at a time.
            return new AVFrame
            {
                data = data,
                linesize = linesize,
                width = _dstSize.Width,
                height = _dstSize.Height,
                format = (int)_dstFormat
            };
        }
        public void Dispose()
        {
            Disposing(true);
        }
        /// <summary>
        /// When called from the finalizer (false), SuppressFinalize is not needed.
        /// </summary>
        private unsafe void Disposing(bool dispose)
        {
            if (isDisposed)
                return;
            isDisposed = true;
            Marshal.FreeHGlobal(_convertedFrameBufferPtr);
            sws_freeContext(_pConvertContext);
            if (dispose)
                GC.SuppressFinalize(this);
        }
    }
}
