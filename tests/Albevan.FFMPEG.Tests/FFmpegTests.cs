using Albevan.FFMPEG;
using FFmpeg.AutoGen.Abstractions;
using Xunit;
using static FFmpeg.AutoGen.Abstractions.ffmpeg;

namespace Albevan.FFMPEG.Tests
{
    public unsafe class FFmpegTests
    {
        public FFmpegTests() => FFmpegNative.Init();

        [Fact]
        public void RoutesTheLogToTheConsoleUntilUnInit()
        {
            var console = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                UnconnectedGraphFails();
                Assert.Contains("not connected to any destination", log.ToString());
                FFmpegNative.UnInit();
                log.GetStringBuilder().Clear();
                UnconnectedGraphFails();
                Assert.DoesNotContain("not connected", log.ToString());
            }
            finally { Console.SetOut(console); }
        }

        private static void UnconnectedGraphFails()
        {
            var filter = new FilterContext();
            filter.CreateBufferSrc(new List<BufferSrcArgs> { new() { Width = 64, Height = 48 } });
            Assert.Throws<ApplicationException>(() => filter.InitFilter("[nolabel]null[out]"));
        }

        [Fact]
        public void ConvertsYuv420pToBgra()
        {
            // 32x2 frame of pure red in BT.601 limited range: Y=81, U=90, V=240.
            byte[] y = Enumerable.Repeat((byte)81, 64).ToArray(), u = Enumerable.Repeat((byte)90, 16).ToArray(), v = Enumerable.Repeat((byte)240, 16).ToArray();
            var size = new AVPixelSize(32, 2);
            using var converter = new AVPixelFormatConverter(size, AVPixelFormat.AV_PIX_FMT_YUV420P, size, AVPixelFormat.AV_PIX_FMT_BGRA);
            fixed (byte* py = y, pu = u, pv = v)
            {
                var frame = new AVFrame { width = 32, height = 2, data = new byte_ptr8(), linesize = new int8() };
                frame.data[0] = py; frame.data[1] = pu; frame.data[2] = pv;
                frame.linesize[0] = 32; frame.linesize[1] = 16; frame.linesize[2] = 16;
                var output = converter.Convert(frame);
                Assert.Equal((32, 2, 128), (output.width, output.height, output.linesize[0]));
                var bgra = new ReadOnlySpan<byte>(output.data[0], 256).ToArray();
                for (int i = 0; i < 256; i += 4)
                {
                    Assert.InRange(bgra[i], 0, 10);
                    Assert.InRange(bgra[i + 1], 0, 10);
                    Assert.InRange(bgra[i + 2], 245, 255);
                    Assert.Equal(255, bgra[i + 3]);
                }
            }
        }

        [Fact]
        public void HelpersAnswerFromFFmpeg()
        {
            Assert.Equal(4 * 2 + 2 * 2, FFmpegNative.GetImageBufferSize(AVPixelFormat.AV_PIX_FMT_YUV420P, 4, 2));
            Assert.Equal("End of file", FFmpegNative.AvStrError(AVERROR_EOF));
            Assert.Equal("End of file", Assert.Throws<ApplicationException>(() => AVERROR_EOF.ThrowExceptionIfError()).Message);
            Assert.Equal(5, 5.ThrowExceptionIfError());
            Assert.Equal("lavfi", FFmpegNative.GetString(FFmpegNative.AVFindInputFormat("lavfi")->name));
            Assert.True(FFmpegNative.AvFindInputformat("no-such-format") == null);
            Assert.NotNull(FFmpegNative.GetInputList());
            Assert.Equal(-1, FFmpegNative.GetVideoFileDuration("/no/such/file.mp4"));
        }

        [Fact]
        public void BuildsFilterGraphs()
        {
            using var filter = new FilterContext();
            filter.CreateBufferSrc(new List<BufferSrcArgs> { new() { Width = 64, Height = 48, PixelFormat = AVPixelFormat.AV_PIX_FMT_YUV420P } });
            filter.InitFilter(string.Format(FilterDesConst.PadFilterDes, "in0", 80, 60, 8, 6, "out").TrimEnd(';'));
            // No frame pushed yet: the sink answers "try again", which is not an error.
            filter.ReadFrame(out var none);
            Assert.Equal(0, none.width);
            using var named = new FilterContext("src{0}", "sink");
            named.CreateBufferSrc(new List<BufferSrcArgs> { new() { Width = 64, Height = 48, PixelFormat = AVPixelFormat.AV_PIX_FMT_YUV420P } });
            named.InitFilter(string.Format(FilterDesConst.PadFilterDes, "src0", 80, 60, 8, 6, "sink").TrimEnd(';'));

            using var complex = new FilterComplexContext();
            AVFilterContext* src;
            avfilter_graph_create_filter(&src, avfilter_get_by_name("buffer"), "in", "video_size=64x48:pix_fmt=0:time_base=1/25:pixel_aspect=1/1", null, complex.FilterGraph).ThrowExceptionIfError();
            var output = avfilter_inout_alloc();
            output->name = av_strdup("in");
            output->filter_ctx = src;
            complex.InitFilter("[in]scale=32:24[out]", output);
            complex.GetBuffersinkFrame(out var empty);
            Assert.Equal(0, empty.width);
        }
    }
}
