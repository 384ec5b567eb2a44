/*
 * Loads the native FFmpeg libraries from the process working directory, optionally registers
 * capture devices and network protocols, and sends FFmpeg log output to the console in yellow.
 * Init does this work under a lock, and only on its first call; the static constructor sets the
 * library path before Init reads it. The other helpers each wrap one native call: looking up input
 * formats, listing video input devices, sizing image buffers, turning error codes into text and
 * probing a file's duration. ThrowExceptionIfError lets callers chain a check onto any native
 * return code.
 */
using FFmpeg.AutoGen.Abstractions;
using FFmpeg.AutoGen.Bindings.DynamicallyLoaded;
using System;
using System.Runtime.InteropServices;
using static FFmpeg.AutoGen.Abstractions.ffmpeg;

namespace Albevan.FFMPEG
{
    public static class FFmpegNative
    {
        private static bool inited = false;
        private static readonly object initlock = new object();
        /// <summary>
        /// Kept in a static field so the delegate stays reachable while native code holds a pointer
        /// to it; a delegate held only by native code could be collected.
        /// </summary>
        private static av_log_set_callback_callback logCallback;
        static FFmpegNative()
        {
            DynamicallyLoadedBindings.LibrariesPath = Environment.CurrentDirectory;
        }
        public static void Init(bool regiserAll = true)
        {
            // Checked twice, outside and inside the lock, so later calls skip locking and two
            // threads racing on the first call cannot both initialize.
            if (!inited)
            {
                lock (initlock)
                {
                    if (!inited)
                    {
                        DynamicallyLoadedBindings.Initialize();
                        if (regiserAll)
                        {
                            avdevice_register_all();
                            avformat_network_init();
                        }
                        SetupLogging();
                        inited = true;
                    }
                }
            }
        }
        public static void UnInit() {
            // The native callback is cleared before the field is dropped, so native code is never
            // left pointing at an unreferenced delegate.
            av_log_set_callback((av_log_set_callback_callback)null);
            logCallback = null;
        }
        unsafe static void SetupLogging()
        {
            av_log_set_level(ffmpeg.AV_LOG_VERBOSE);
            logCallback = (p0, level, format, vl) =>
            {
                // Larger level numbers mean more detail, so messages more detailed than the
                // current global level are dropped.
                if (level > av_log_get_level()) return;
                const int lineSize = 1024;
                var lineBuffer = stackalloc byte[lineSize];
                var printPrefix = 1;
                av_log_format_line(p0, level, format, vl, lineBuffer, lineSize, &printPrefix);
                var line = Marshal.PtrToStringUTF8((IntPtr)lineBuffer);
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.Write(line);
                Console.ResetColor();

            };
            av_log_set_callback(logCallback);
        }
        public static unsafe AVInputFormat* AVFindInputFormat(string inputName)
        {
            return av_find_input_format(inputName);
        }

        public static unsafe System.Collections.Generic.List<string> GetInputList()
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
            AVInputFormat* out_device = null;
            // Passing null yields the first device format; each result is fed back to get the
            // next, until null ends the list.
            while (null != (out_device = av_input_video_device_next(out_device)))
            {
                string name = Marshal.PtrToStringAnsi((IntPtr)out_device->name);
                if (name != null)
                {
                    list.Add(name);
                }
            }
            out_device = null;
            return list;
        }

        public static int GetImageBufferSize(AVPixelFormat pixelFormat, int width, int height)
        {
            // Alignment 1 packs rows with no padding; for YUV420P at 1920x1080 this is
            // 1920*1080*1.5 = 3,110,400 bytes.
            return av_image_get_buffer_size(pixelFormat, width, height, 1);
        }

        public static unsafe string AvStrError(int error)
        {
            var bufferSize = 1024;
            var buffer = stackalloc byte[bufferSize];
            av_strerror(error, buffer, (ulong)bufferSize);
            var result = Marshal.PtrToStringAnsi((IntPtr)buffer);
            return result;
        }

        public static int ThrowExceptionIfError(this int error)
        {
            // Negative values are FFmpeg error codes; zero and positive results pass through
            // unchanged so they can still be used.
            if (error < 0) throw new ApplicationException(AvStrError(error));
            return error;
        }

        public static unsafe string GetString(byte* str)
        {
            return Marshal.PtrToStringAnsi((IntPtr)str);
        }

        public static unsafe AVInputFormat* AvFindInputformat(string platforName)
        {
            var input_format = av_find_input_format(platforName);
            return input_format;
        }

        /// <summary>
        /// 获取视频文件的时长（秒）
        /// </summary>
        /// <param name="videoFilePath"></param>
        /// <returns></returns>
        public static unsafe int GetVideoFileDuration(string videoFilePath)
        {
            // 创建 AVFormatContext 上下文
            AVFormatContext* formatContext = null;

            // 打开视频文件
            if (avformat_open_input(&formatContext, videoFilePath, null, null) != 0)
            {
                Console.WriteLine("Error opening input file");
                return -1;
            }

            // 获取视频信息
            if (avformat_find_stream_info(formatContext, null) < 0)
            {
                Console.WriteLine("Error finding stream information");
                avformat_close_input(&formatContext);
                return -1;
            }

            // 打印视频信息
            av_dump_format(formatContext, 0, videoFilePath, 0);
            // duration is in microseconds and one tick is 100 ns, so multiplying by 10 converts;
            // 5,500,000 µs becomes 55,000,000 ticks, 5.5 s, which the cast below truncates to 5.
            TimeSpan ts = TimeSpan.FromTicks(formatContext->duration * 10);
            // 关闭文件
            avformat_close_input(&formatContext);
            return (int)ts.TotalSeconds;
        }
    }
}
