/*
 * Runs screen recording as a separate child process, one at a time. StartAsync checks for the
 * recorder executable, builds a RecordingRequest from settings and passes its mode, window title,
 * output path, audio flag and this process's id as arguments, then watches for the child to exit.
 * StopAsync sets a named wait event if one exists and otherwise kills the child. The exit handler
 * reports the outcome, deletes the output on a non-zero exit code and clears the state, so a new
 * recording can start. With app security enabled, starting allows screenshots and shows the
 * watermark, and stopping reverses both.
 */
using Caliburn.Micro;
using Serilog;
using System.Diagnostics;
using System.IO;

namespace CybeLix.RenbeNor
{
    public class ScreenRecorderService
    {
        /// <summary>
        /// A bare file name: File.Exists resolves it against the current directory, and
        /// Path.GetDirectoryName of it is empty, so the child starts in the current directory.
        /// </summary>
        const string RECORD_COMPONENT_NAME = "ObvoDexScreenRecorder.exe";
        private Process _process;
        private IEventAggregator _eventAggregator;
        private RecordingRequest? _recordingRequest = null;
        /// <summary>
        /// A named event, so any process can open it by this name.
        /// </summary>
        const string WAIT_EVENT_NAME = "Old_ObvoDex_Recorder_Event";

        //录制停止退出之后的操作
        private Action? _exitEventAction;
        public ScreenRecorderService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// 开启屏幕录制
        /// </summary>
        /// <returns></returns>
        public async ValueTask<bool> StartAsync(string winTitle = "", Action? action = null)
        {
            // A process still held means a recording is running, so a second start returns false.
            if (_process != null)
                return false;
            if (!File.Exists(RECORD_COMPONENT_NAME))
            {
                Log.Error("录制组件不存在");
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("录制组件不存在"));
                return false;
            }
            // 检查是否启动  开启禁止截图 禁止录屏
            if (RenbeNorImage.EnableAppSecurity)
            {
                //开启截屏
                ApplicationSecurityHelper.AllowScreenshot(true);
                //开启水印
                await _eventAggregator.PublishOnUIThreadAsync(new AppWatermarkMsg(true));
            }

            // Built before the Task.Run below, because the lambda reads it to fill the arguments.
            _recordingRequest = BuildRecordingRequestParams(winTitle);
            _exitEventAction = action;
            try
            {
                var result = await Task.Run(() =>
                {
                    _process = new Process();
                    var startInfo = new ProcessStartInfo(RECORD_COMPONENT_NAME)
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        WorkingDirectory = Path.GetDirectoryName(RECORD_COMPONENT_NAME),
                        WindowStyle = ProcessWindowStyle.Minimized
                    };
                    startInfo.ArgumentList.Add(_recordingRequest.Mode); //录制模式
                    startInfo.ArgumentList.Add(_recordingRequest.WindowTitle); //录制窗口名
                    startInfo.ArgumentList.Add(_recordingRequest.OutputFile); //录制输出文件地址
                    startInfo.ArgumentList.Add(_recordingRequest.IsAudioEnabled.ToString() ?? ""); //录制音频开关
                    startInfo.ArgumentList.Add(Process.GetCurrentProcess().Id.ToString()); //当前进程ID
                    _process.StartInfo = startInfo;
                    // Without this the Exited event is never raised and the cleanup in
                    // RecordProcess_Exited would not run.
                    _process.EnableRaisingEvents = true;
                    _process.Exited += RecordProcess_Exited;
                    return _process.Start();
                });
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg(result ? "录制已开始" : "录制失败"));
                return result;
            }
            catch (Exception e)
            {
                // Resets every field so a later StartAsync is not refused.
                _process?.Dispose();
                _process = null;
                _recordingRequest = null;
                _exitEventAction = null;
                Log.Error(e, "录制失败");
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("录制失败"));
                return false;
            }
        }

        private static RecordingRequest BuildRecordingRequestParams(string winTitle = "")
        {
            var settingConfig = Setting.SettingConfig;
            var selectedFile = (string.IsNullOrEmpty(settingConfig.videoSaveDir) ||
                                !Directory.Exists(settingConfig.videoSaveDir))
                ? ConfigPath.ScreenRecord
                : settingConfig.videoSaveDir;

            // The file name is the current time from year to ten-thousandths of a second, 18
            // digits, with .mp4, in the settings folder or the default folder when that setting is
            // empty or missing.
            var outputFile = selectedFile + string.Format("\\" + DateTime.Now.ToString("yyyyMMddHHmmssffff") + ".mp4");
            return new RecordingRequest()
            {
                Mode = settingConfig.RecordMode.ToString(),
                WindowTitle = winTitle ?? "",
                OutputFile = outputFile,
                IsAudioEnabled = settingConfig.IsScreenRecordAudioEnable,
                AudioInputDevice = settingConfig.InputAudioDeviceName,
                AudioOutputDevice = settingConfig.OutputAudioDeviceName
            };
        }

        /// <summary>
        /// 录制程序结束之后执行关闭回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void RecordProcess_Exited(object? sender, EventArgs e)
        {
            // ExitCode is an int, so with a process present this holds for any non-zero code: exit
            // code 1 runs the callback, shows the failure toast and deletes the output. Exit code
            // 0, or no process, shows the end-of-recording toast.
            if (_process?.ExitCode is not null and not 0)
            {
                //异常关闭
                _exitEventAction?.Invoke();
                //删除录制失败的视频
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("录制失败"));
                if (File.Exists(_recordingRequest?.OutputFile)) File.Delete(_recordingRequest.OutputFile);
            }
            else
            {
                //正常关闭
                await _eventAggregator.PublishOnUIThreadAsync(new ToastMsg("结束录制"));
            }
            // Clearing the state here is what lets the next StartAsync proceed.
            _exitEventAction = null;
            _recordingRequest = null;
            _process?.Close();
            _process?.Dispose();
            _process = null;
        }

        /// <summary>
        /// Static and independent of any instance: it sets the named event if one exists and leaves
        /// _process untouched.
        /// </summary>
        public static void SignalStop()
        {
            EventWaitHandle.TryOpenExisting(WAIT_EVENT_NAME, out var recordWaitHandle);
            if (recordWaitHandle != null)
            {
                recordWaitHandle.Set();
                recordWaitHandle.Dispose();
            }
        }

        /// <summary>
        /// 结束录制
        /// </summary>
        /// <returns></returns>
        public async Task StopAsync()
        {
            // 检查是否启动  开启禁止截图 禁止录屏
            if (RenbeNorImage.EnableAppSecurity)
            {
                //禁止截屏
                ApplicationSecurityHelper.AllowScreenshot(false);
                //关闭水印
                await _eventAggregator.PublishOnUIThreadAsync(new AppWatermarkMsg(false));
            }

            // Setting the named event is the first choice; the Exited handler then performs the
            // cleanup.
            EventWaitHandle.TryOpenExisting(WAIT_EVENT_NAME, out var recordWaitHandle);
            if (recordWaitHandle != null)
            {
                await Task.Run(() =>
                {
                    recordWaitHandle.Set();
                    recordWaitHandle.Dispose();
                });
            }
            else if (_process != null)
            {
                // Callback and request are cleared before the kill, so the exit handler neither
                // runs the callback nor deletes a file.
                _exitEventAction = null;
                _recordingRequest = null;
                _process.Kill();
                _process.Dispose();
                _process = null;
            }
        }
    }
}
