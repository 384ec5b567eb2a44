/*
 * Wraps a filter graph whose only fixed part is a buffersink named BufsinkName. The constructor
 * allocates the graph, a reusable frame and an inout entry that points at pad 0 of the sink. The
 * caller creates its own sources in FilterGraph and passes their chain of outputs to InitFilter,
 * which parses the description between those pads and the sink and then configures the graph.
 * Frames go in through AddBufferSrcFrame and come out one at a time through GetBuffersinkFrame,
 * and Dispose frees the native objects.
 */
using FFmpeg.AutoGen.Abstractions;
using System;
using static FFmpeg.AutoGen.Abstractions.ffmpeg;

namespace Albevan.FFMPEG
{
    public sealed class FilterComplexContext : IDisposable
    {
        bool isDisposed = false;
        private unsafe AVFilterContext* _bufferSinkCtx;
        private unsafe AVFilterInOut* _input;
        private readonly unsafe AVFilterGraph* _filterGraph;
        private readonly unsafe AVFrame* _pFrame;
        /// <summary>
        /// Exposed so callers can create buffer sources inside this same graph before calling
        /// InitFilter.
        /// </summary>
        public unsafe AVFilterGraph* FilterGraph { get { return _filterGraph; } }
        public string BufsinkName { private set; get; }
        /// <summary>
        /// Disposing acts only when passed true, so native memory is released only through Dispose.
        /// </summary>
        ~FilterComplexContext()
        {
            Disposing(false);
        }
        public unsafe FilterComplexContext(string bufsinkName= "out")
        {
            BufsinkName = bufsinkName;
            _filterGraph = avfilter_graph_alloc();
            if (_filterGraph == null)
            {
                throw new InvalidOperationException("can not avfilter graph alloc.");
            }
            _input=avfilter_inout_alloc();
            if(_input==null)
            {
                throw new InvalidOperationException("can not avfilter inout alloc.");
            }
            AVFilter* _bufferSink = avfilter_get_by_name("buffersink");
            if (_bufferSink == null)
            {
                throw new InvalidOperationException("can not get buffersink name");
            }
            AVFilterContext* bufferSinkCtx;
            var ret = avfilter_graph_create_filter(&bufferSinkCtx, _bufferSink, bufsinkName, null, null, _filterGraph);
            ret.ThrowExceptionIfError();
            // av_strdup gives the entry its own copy of the name, which avfilter_inout_free
            // releases together with the entry.
            _input->name = av_strdup(bufsinkName);
            _input->filter_ctx = bufferSinkCtx;
            _input->pad_idx = 0;
            _input->next = null;
            _bufferSinkCtx = bufferSinkCtx;
            _pFrame = av_frame_alloc();
        }
        public unsafe void InitFilter(string filterDes,AVFilterInOut* output)
        {
            //link sfrsrc to ImageFilterChain
            //Connect the filters; in this case the source to the filter graph and the filter chain to the sink.
            AVFilterInOut* input1 = _input;
            // Parsing links the description's open pads to the sink input and the given outputs.
            // It frees the entries it links and leaves the rest in these local copies, so the field
            // takes what is left and Dispose never frees the linked entry twice.
            var code = avfilter_graph_parse_ptr(_filterGraph, filterDes, &input1, &output, null).ThrowExceptionIfError();
            _input = input1;
            Serilog.Log.Debug("InitFilter avfilter_graph_parse_ptr:{0}", code);
            // Must follow parsing: configuration checks that every pad is linked and negotiates
            // formats, and a failure throws through the check.
            code = avfilter_graph_config(_filterGraph, null).ThrowExceptionIfError();
            Serilog.Log.Debug("InitFilter avfilter_graph_config:{0}", code);
        }

        public unsafe void AddBufferSrcFrame(AVFilterContext* buffersrc_cxt, AVFrame aVFrame)
        {
            // KEEP_REF makes the source take its own reference, so the caller keeps ownership of
            // the frame it passed in.
            int ret = av_buffersrc_add_frame_flags(buffersrc_cxt, &aVFrame, (int)AvBuffersrcFlag.AV_BUFFERSRC_FLAG_KEEP_REF).ThrowExceptionIfError(); ;
            Serilog.Log.Debug($"PushToFilterGraph av_buffersrc_add_frame_flags:{ret}");
        }
        public unsafe void GetBuffersinkFrame(out AVFrame filt_frame)
        {
            // Dropping the previous result here means a frame returned by the last call loses its
            // buffers now.
            av_frame_unref(_pFrame);

            //av_buffersink_get_frame') indicating end of file (EOF
            var ret = av_buffersink_get_frame(_bufferSinkCtx, _pFrame);
            // With no frame ready yet or at end of stream, the frame handed back is the one just
            // cleared, so it holds no data.
            if (ret == AVERROR(EAGAIN) || ret == AVERROR_EOF)
            {
                filt_frame = *_pFrame;
                return;
            }
            ret.ThrowExceptionIfError();
            filt_frame = *_pFrame;
            Serilog.Log.Debug($"GetBuffersinkFrame av_buffersink_get_frame:{ret}");
        }
        // Finish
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
                AVFrame* pf = _pFrame;
                // av_frame_free nulls only the local copy of the pointer; isDisposed keeps a
                // second Dispose from freeing the objects again.
                av_frame_free(&pf);
                avfilter_free(_bufferSinkCtx);
                AVFilterInOut* input = _input;
                avfilter_inout_free(&input);
                AVFilterGraph* filter_graph = _filterGraph;
                avfilter_graph_free(&filter_graph);
                GC.SuppressFinalize(this);
            }
        }
    }
}
