/*
 * Encodes YUV420P frames to H.264 and writes them into an MP4 file. The constructor works out the
 * plane sizes a frame must have, finds the encoder, creates the output context and a stream, opens
 * the codec from the stream's parameters, opens the file and writes the header. Each Encode checks
 * the frame, sends it to the encoder and drains every ready packet, rescaling timestamps to the
 * stream time base before an interleaved write. Close flushes the encoder and writes the trailer,
 * so it must run before Dispose, which frees the codec context, closes the file and frees the
 * format context.
 */
using FFmpeg.AutoGen.Abstractions;
using System;
using System.ComponentModel;
using static FFmpeg.AutoGen.Abstractions.ffmpeg;

namespace Albevan.FFMPEG
{
    public sealed class Mp4Encode : IDisposable
    {
        private bool isDisposed = false;
        #region
        private readonly AVPixelSize _pixelSize;
        private readonly int _linesizeU;
        private readonly int _linesizeV;
        private readonly int _linesizeY;
        private readonly int _uSize;
        private readonly int _ySize;
        /// <summary>
        /// The codec, context, format context and stream are native pointers that belong to this
        /// instance. Disposing frees the codec context and the format context with its stream.
        /// </summary>
        private unsafe AVCodec* _pCodec;
        private unsafe AVCodecContext* _pCodecContext;
        private unsafe AVFormatContext* _pFormatContext;
        private unsafe AVStream* _pStream;
        #endregion
        /// <summary>
        /// Opens fileName for MP4 output: finds the encoder, creates the format context and the
        /// stream, opens the codec and writes the header. Frames are YUV420P of pixelSize.
        /// </summary>
        public unsafe Mp4Encode(string fileName, AVPixelSize pixelSize, int fps = 25)
        {
            _pixelSize = pixelSize;
            _linesizeY = pixelSize.Width;
            _linesizeU = pixelSize.Width / 2;
            _linesizeV = pixelSize.Width / 2;
            _ySize = _linesizeY * pixelSize.Height;
            _uSize = _linesizeU * pixelSize.Height / 2;
            // The codec is found first because avformat_new_stream is given it.
            InitCodec();
            AVFormatContext* formatContext = null;
            avformat_alloc_output_context2(&formatContext, null, "mp4", fileName).ThrowExceptionIfError();
            _pFormatContext = formatContext;
            InitAVStream(fps);
            // The stream parameters are filled in first because the codec context starts from
            // them; after opening, the context's final values are copied back to the stream.
            InitCodecContext(fps);
            if (((*(*_pFormatContext).oformat).flags & ffmpeg.AVFMT_NOFILE) == 0)
            {
                avio_open(&_pFormatContext->pb, fileName, ffmpeg.AVIO_FLAG_WRITE).ThrowExceptionIfError();
            }
            // The header comes last because the muxer reads the stream parameters, including any
            // global header the opened encoder produced.
            avformat_write_header(_pFormatContext, null).ThrowExceptionIfError();
        }
        ~Mp4Encode()
        {
            Disposing(false);
        }
        private unsafe void InitCodec()
        {
            VideoCodec codecId = VideoCodec.H264;
            _pCodec = avcodec_find_encoder((AVCodecID)codecId);
            if (_pCodec == null)
            {
                throw new InvalidOperationException("Codec not found.");
            }
        }
        private unsafe void InitAVStream(int fps)
        {
            _pStream = avformat_new_stream(_pFormatContext, _pCodec);
            // One tick per frame, so at 25 fps a tick is 1/25 s. The muxer may pick a different
            // stream time base when writing the header, which is why WritePacket rescales.
            _pStream->time_base = new AVRational { num = 1, den = fps };
           _pStream->r_frame_rate= new AVRational {den=1,num=fps };

            _pStream->codecpar->codec_id = AVCodecID.AV_CODEC_ID_H264;
            _pStream->codecpar->codec_type = AVMediaType.AVMEDIA_TYPE_VIDEO;
            _pStream->codecpar->width = _pixelSize.Width;
            _pStream->codecpar->height = _pixelSize.Height;
            _pStream->codecpar->format = (int)AVPixelFormat.AV_PIX_FMT_YUV420P;
            _pStream->codecpar->bit_rate = 1500000;
            _pStream->id = (int)(*_pFormatContext).nb_streams - 1;
        }

        private unsafe void InitCodecContext(int fps)
        {
            _pCodecContext = avcodec_alloc_context3(_pCodec);
            if (_pCodecContext == null)
            {
                throw new InvalidOperationException("AVCodecContext fail.");
            }
            ffmpeg.avcodec_parameters_to_context(_pCodecContext, _pStream->codecpar).ThrowExceptionIfError();
            _pCodecContext->time_base = new AVRational {  num = 1, den = fps };

            _pCodecContext->pix_fmt = AVPixelFormat.AV_PIX_FMT_YUV420P;
            // At most 30 frames between keyframes, which is 1.2 s at 25 fps.
            _pCodecContext->gop_size = 30;
            _pCodecContext->width = _pixelSize.Width;
            _pCodecContext->height = _pixelSize.Height;
            // When the container asks for global headers, the encoder puts its stream headers into
            // extradata instead of before each keyframe; the copy back at the end of this method
            // carries them to the stream.
            if (((*(*_pFormatContext).oformat).flags & ffmpeg.AVFMT_GLOBALHEADER) != 0)
            {
                _pCodecContext->flags |= ffmpeg.AV_CODEC_FLAG_GLOBAL_HEADER;
            }

            // These options belong to the encoder's private data and take effect because they are
            // set before avcodec_open2.
            av_opt_set(_pCodecContext->priv_data, "crf", "28", 0);
            av_opt_set(_pCodecContext->priv_data, "tune", "zerolatency", 0);
            // The preset string comes from the enum's Description attribute, or from its name if
            // it has none.
            av_opt_set(_pCodecContext->priv_data, "preset", EncoderPreset.VerySlow.GetDescription(), 0);
            avcodec_open2(_pCodecContext, _pCodec, null).ThrowExceptionIfError();
            avcodec_parameters_from_context(_pStream->codecpar, _pCodecContext).ThrowExceptionIfError();
        }
        public unsafe void Encode(AVFrame frame, bool checkedFrame = true)
        {
            // CheckFrame either throws or returns true, so a checked frame that fails a test never
            // reaches the encoder.
            if (checkedFrame && !CheckFrame(frame))
            {
                return;
            }
            // frame is a copy of the struct, so the encoder reads the caller's planes through the
            // same data pointers.
            avcodec_send_frame(_pCodecContext, &frame).ThrowExceptionIfError();
            ReceivePacket();
        }
        private unsafe bool CheckFrame(AVFrame frame)
        {
            if (frame.format != (int)_pCodecContext->pix_fmt)
            {
                throw new ArgumentException("Invalid pixel format.", nameof(frame));
            }

            if (frame.width != _pixelSize.Width)
            {
                throw new ArgumentException("Invalid width.", nameof(frame));
            }

            if (frame.height != _pixelSize.Height)
            {
                throw new ArgumentException("Invalid height.", nameof(frame));
            }

            // Line sizes may include padding, so only a lower bound is checked.
            if (frame.linesize[0] < _linesizeY)
            {
                throw new ArgumentException("Invalid Y linesize.", nameof(frame));
            }

            if (frame.linesize[1] < _linesizeU)
            {

                throw new ArgumentException("Invalid U linesize.", nameof(frame));
            }

            if (frame.linesize[2] < _linesizeV)
            {

                throw new ArgumentException("Invalid V linesize.", nameof(frame));
            }

            // Assumes the planes lie one after another in a single buffer: the distance from Y to
            // U must cover the Y plane, 2,073,600 bytes at 1920x1080.
            if (frame.data[1] - frame.data[0] < _ySize)
            {
               
                throw new ArgumentException("Invalid Y data size.", nameof(frame));
            }

            if (frame.data[2] - frame.data[1] < _uSize)
            {
               
                throw new ArgumentException("Invalid U data size.", nameof(frame));
            }

            return true;
        }
        private unsafe void ReceivePacket(bool isFlush = false)
        {
            // One packet serves the whole loop and is freed in the finally block even when writing
            // throws.
            AVPacket* packet = av_packet_alloc();
            try
            {
                // 循环提取编码后的数据
                for (bool finish = false; !finish;)
                {
                    av_packet_unref(packet);// 清空接收缓冲区

                    // 获取编码后的数据
                    var result = avcodec_receive_packet(_pCodecContext, packet);

                    // 数据有效
                    bool valid;
                    if (result == 0)
                    {
                        valid = true;
                        finish = false;
                    }
                    // 需要输入更多数据
                    else if (result == AVERROR(EAGAIN))
                    {
                        valid = false;
                        // The encoder needs more input, so draining stops until the next frame is
                        // sent.
                        finish = true;
                    }
                    // 编码器处理完毕
                    else if (result == ffmpeg.AVERROR_EOF)
                    {
                        valid = false;
                        // Reached after Close sends the null frame, once every buffered packet has
                        // been taken.
                        finish = true;
                    }
                    else if (isFlush)
                    {
                        // During a flush any other error ends the loop instead of throwing.
                        valid = false;
                        finish = true;
                    }
                    // 参数错误
                    else
                    {
                        throw new InvalidOperationException($"error from avcodec_receive_packet: {result}");
                    }

                    // 处理编码后的 AVPacket
                    if (valid)
                    {
                        WritePacket(packet);
                       
                    }
                }
            }
            finally
            {
                av_packet_free(&packet);
            }
        }

        private unsafe void WritePacket(AVPacket* packet)
        {
            // For example, pts 50 in 1/25 is 2 s; if the muxer had chosen 1/12800, it becomes
            // 25600.
            av_packet_rescale_ts(packet, _pCodecContext->time_base, _pStream->time_base);
            packet->stream_index = _pStream->index;
            av_interleaved_write_frame(_pFormatContext, packet).ThrowExceptionIfError();
        }
        public unsafe void Close()
        {
            // 冲刷编码器
            avcodec_send_frame(_pCodecContext, null).ThrowExceptionIfError();
            ReceivePacket(true);
            // 写入文件尾信息
            av_write_trailer(_pFormatContext);
        }

        public void Dispose()
        {
            Disposing(true);
        }
        private unsafe void Disposing(bool dispose)
        {
            if (dispose)
            {
                if (isDisposed)
                    return;
                isDisposed = dispose;
                AVCodecContext* codecContext = _pCodecContext;
                avcodec_free_context(&codecContext);
                // The stream belongs to the format context and is freed with it.
                avio_closep(&_pFormatContext->pb);
                avformat_free_context(_pFormatContext);
                GC.Collect();
                GC.SuppressFinalize(this);
            }
        }
    }
    internal static class Extensions
    {
        public static string GetDescription(this Enum value)
        {
            var attribute = Attribute.GetCustomAttribute(
                value.GetType().GetField(value.ToString()),
                typeof(DescriptionAttribute)
            ) as DescriptionAttribute;

            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
