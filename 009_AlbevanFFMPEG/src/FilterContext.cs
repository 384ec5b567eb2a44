using FFmpeg.AutoGen.Abstractions;
using System;
using System.Collections.Generic;
using static FFmpeg.AutoGen.Abstractions.ffmpeg;

namespace Albevan.FFMPEG
{
    /// <summary>
    /// Settings for one buffer source. Left and Top are not used when the source arguments are
    /// built.
    /// </summary>
    public sealed record BufferSrcArgs
    {
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public AVPixelFormat PixelFormat { get; set; }
        /// <summary>
        /// 每帧播放之间的时间间隔（秒 = 分子/分母）
        /// 比如 分子=1,分母=24，1/24秒=0.0416666秒就是每秒播放24张图片
        /// </summary>
        public AVRational TimeBase { get; set; } = new AVRational {num=1, den=25 };
        /// <summary>
        /// A pixel aspect of 0/1 means the aspect is unknown.
        /// </summary>
        public AVRational PixelAspect { get; set; } = new AVRational { num = 0, den = 1 };// default: 0/1
        /* SAR=the pixel format/aspect(宽高比) ratio of the each filtered video frame. It is expressed as
        numerator:denominator, 行:列
        通常取默认值: SAR = 0/1*/
    }
    /// <summary>
    /// Builds a graph with several buffer sources named from DefaultBufferSrcName and one sink. Both
    /// constructors allocate the graph and the sink; Dispose frees them.
    /// </summary>
    public sealed class FilterContext : IDisposable
    {
        public string DefaultBufferSinkName { get; set; }= "out";
        /// <summary>
        /// The {0} is replaced by the source index, giving in0, in1 and so on, and these names are
        /// the input labels expected in filterDes.
        /// </summary>
        public string DefaultBufferSrcName { get; set; } = "in{0}";

        bool isDisposed = false;
        private unsafe AVFilterInOut*[] _outputs;
        private unsafe AVFilterContext*[] _buffersrc_cxts;
        private unsafe AVFilterContext* _bufferSinkCtx;
        private unsafe AVFilterInOut* _input;
        private readonly unsafe AVFilterGraph* _filterGraph;
        private readonly unsafe AVFrame* _pFrame;
        /// <summary>
        /// This constructor sets the names first and then allocates the graph, the sink and the frame.
        /// </summary>
        public unsafe FilterContext(string bufferSrcName, string bufferSinkName)
        {
            DefaultBufferSinkName = bufferSinkName;
            DefaultBufferSrcName = bufferSrcName;
            _filterGraph = avfilter_graph_alloc();
            if (_filterGraph == null)
            {
                throw new InvalidOperationException("Codec avfilter graph alloc.");
            }
            _input = avfilter_inout_alloc();
            if (_input == null)
            {
                throw new InvalidOperationException("Codec avfilter inout alloc.");
            }
            // The sink is created in the constructor with the name set at that moment. Changing
            // DefaultBufferSinkName afterwards does not rename it.
            CreateBufferSink();
            _pFrame = av_frame_alloc();
        }
        public FilterContext() : this("in{0}", "out")
        {
        }
        // 创建buffersink，这是结果输出
        private unsafe void CreateBufferSink()
        {
            AVFilter* _bufferSink = avfilter_get_by_name("buffersink");
            AVFilterContext* bufferSinkCtx;
            var ret = avfilter_graph_create_filter(&bufferSinkCtx, _bufferSink, DefaultBufferSinkName, null, null, _filterGraph);
            ret.ThrowExceptionIfError();
            _input->name = av_strdup(DefaultBufferSinkName);
            _input->filter_ctx = bufferSinkCtx;
            _input->pad_idx = 0;
            _input->next = null;
            _bufferSinkCtx = bufferSinkCtx;
        }
        public unsafe void CreateBufferSrc(List<BufferSrcArgs> bufferSrcArgs)
        {
            // As an example, 1920x800 YUV420P at 1/25 with aspect 0/1 gives
            // "video_size=1920x800:pix_fmt=0:time_base=1/25:pixel_aspect=0/1".
            string bufferSrcArgsFormat = "video_size={0}x{1}:pix_fmt={2}:time_base={3}/{4}:pixel_aspect={5}/{6}";
            _outputs = new AVFilterInOut*[bufferSrcArgs.Count];
            _buffersrc_cxts = new AVFilterContext*[bufferSrcArgs.Count];
            for (int i = 0; i < bufferSrcArgs.Count; i++)
            {
                //link sfrsrc to ImageFilterChain 
                //Create the buffer source filter; this will buffer data until we feed it with frames.(1920x800像素)
                //Create and initialize the buffer source instance.
                BufferSrcArgs args = bufferSrcArgs[i];
                string bufferSrcArgsParam = string.Format(
                    bufferSrcArgsFormat,
                    args.Width, //宽像素
                    args.Height, //高像素
                    (int)args.PixelFormat, //AV_PIX_FMT_YUV420P: return 0
                    args.TimeBase.num,args.TimeBase.den, 
                    args.PixelAspect.num,args.PixelAspect.den //1:1
                    );
                string bufferSrcName = string.Format(DefaultBufferSrcName, i);
                AVFilter* _bufferSrc = avfilter_get_by_name("buffer");
                AVFilterContext* bufferSrcCtx;
                var ret = avfilter_graph_create_filter(
                    &bufferSrcCtx,
                    _bufferSrc,
                    bufferSrcName,
                    bufferSrcArgsParam,
                    null,
                    _filterGraph);
                ret.ThrowExceptionIfError();
                Console.WriteLine($"name=====" + bufferSrcName + ";argsParam:" + bufferSrcArgsParam);
                _outputs[i] = avfilter_inout_alloc();
                _outputs[i]->name = av_strdup(bufferSrcName);
                _outputs[i]->filter_ctx = bufferSrcCtx;
                _outputs[i]->pad_idx = 0;
                _buffersrc_cxts[i] = bufferSrcCtx;
                // The outputs are chained in index order, so the list handed to the parser starts
                // at _outputs[0] and covers every source.
                if (i > 0)
                {
                    _outputs[i - 1]->next = _outputs[i];
                }
            }
        }
        public unsafe void InitFilter(string filterDes)
        {
            //link sfrsrc to ImageFilterChain
            //Connect the filters; in this case the source to the filter graph and the filter chain to the sink.
            AVFilterInOut* input1 = _input;
            // CreateBufferSrc must have run with at least one source, otherwise this index fails.
            AVFilterInOut* output2 = _outputs[0];
            // Parsing frees the entries it links and leaves the rest in the locals, which the
            // fields take so that Dispose frees only those.
            var ret = avfilter_graph_parse_ptr(_filterGraph, filterDes, &input1, &output2, null);
            _input = input1;
            _outputs[0] = output2;
            Console.WriteLine(ret.ThrowExceptionIfError());
            Console.WriteLine(avfilter_graph_config(_filterGraph, null).ThrowExceptionIfError());
        }

        public unsafe void PushFrameToFilterGraph(int inputIndex, AVFrame aVFrame)
        {
            // The return code is only printed and never checked, so a failed push is not raised.
            int ret = av_buffersrc_add_frame_flags(_buffersrc_cxts[inputIndex], &aVFrame, (int)AvBuffersrcFlag.AV_BUFFERSRC_FLAG_KEEP_REF); ;
            Console.WriteLine($"av_buffersrc_add_frame_flags:{ret}");
        }
        /// <summary>
        /// Works like GetBuffersinkFrame. With no frame ready yet or at the end of the stream the
        /// frame returned is empty; any other negative result throws. The frame returned shares
        /// the internal buffers until the next read.
        /// </summary>
        public unsafe void ReadFrame(out AVFrame filt_frame)
        {
            av_frame_unref(_pFrame);

            //av_buffersink_get_frame') indicating end of file (EOF
            var ret = av_buffersink_get_frame(_bufferSinkCtx, _pFrame);
            if (ret == AVERROR(EAGAIN) | ret == AVERROR_EOF)
            {
                filt_frame = *_pFrame;
                return;
            }
            ret.ThrowExceptionIfError();
            filt_frame = *_pFrame;
            Console.WriteLine($"av_buffersrc_write_frame:{ret}");
        }

        public unsafe void Dispose()
        {
            if (isDisposed)
                return;
            isDisposed = true;
            AVFrame* frame = _pFrame;
            av_frame_free(&frame);
            AVFilterInOut* input = _input;
            avfilter_inout_free(&input);
            if (_outputs?.Length > 0)
            {
                AVFilterInOut* outputs = _outputs[0];
                avfilter_inout_free(&outputs);
            }
            AVFilterGraph* filterGraph = _filterGraph;
            avfilter_graph_free(&filterGraph);
        }
    }
}
