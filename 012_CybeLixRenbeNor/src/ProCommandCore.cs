using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Albevan.FFMPEG;
using Infrastructure;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 调用 ffmpeg 命令行处理视频文件（转码、压缩、截图）
    /// </summary>
    public class ProCommandCore
    {
        private const string FFmpegName = "ffmpeg";

        /// <summary>
        /// 从 mp4 中提取 H264 裸流
        /// </summary>
        public Task<bool> GetH264Data(string videoPath, string h264Path)
        {
            return RunAsync($"-y -i \"{videoPath}\" -an -c:v copy -bsf:v h264_mp4toannexb -f h264 \"{h264Path}\"", h264Path);
        }

        /// <summary>
        /// H264 裸流重新编码（压缩）为 mp4
        /// </summary>
        public Task<bool> ConvertVideoEnCodingFormat(string h264Path, string mp4Path)
        {
            return RunAsync($"-y -i \"{h264Path}\" -c:v libx264 -preset veryfast -crf 28 \"{mp4Path}\"", mp4Path);
        }

        /// <summary>
        /// 截取视频第一帧保存为图片，返回视频时长（秒），失败返回 -1
        /// </summary>
        public async Task<int> GetPicFromVideo(string videoPath, string imagePath)
        {
            if (!await RunAsync($"-y -i \"{videoPath}\" -frames:v 1 \"{imagePath}\"", imagePath))
            {
                return -1;
            }
            return await Task.Run(() => FFmpegNative.GetVideoFileDuration(videoPath));
        }

        private static async Task<bool> RunAsync(string arguments, string outputPath)
        {
            try
            {
                using var process = Process.Start(new ProcessStartInfo(FFmpegName, arguments) { UseShellExecute = false, CreateNoWindow = true });
                await process.WaitForExitAsync();
                return process.ExitCode == 0 && File.Exists(outputPath);
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteError($"ffmpeg {arguments}: {ex.Message}");
                return false;
            }
        }
    }
}
