/*
 * Runs the countdown for a video-comparison recording and passes the results on through delegates
 * supplied by the caller. StartVideoCompareTimers ticks once a second, updating a toggle button's
 * label and enabled state on the UI thread, and calls StopVideoCompareTimers when the count runs
 * out. Stopping resets the button and drops its delegates, then awaits the stop callback. If
 * asked, it then sends the file name for comparison and raises the end notification.
 */
using Caliburn.Micro;
using RenbeNor.Domain;
using Infrastructure;
using System;
using System.Threading.Tasks;
using System.Timers;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 视频对比数据源
    /// </summary>
    public class VideoCompareData
    {

        private System.Timers.Timer VideoCompareTimer;
        /// <summary>
        /// Compared with the remaining count: starting from 15, the button is re-enabled on the
        /// fifth tick, when 10 seconds remain.
        /// </summary>
        private int recordMinSec = 10; //最少10秒

        /// <summary>
        /// Remaining seconds, decremented once per tick and reset to 15 when the countdown ends.
        /// </summary>
        private int recordSec = 15;    //最大15秒

        public string FileName
        {
            get; set;
        }

        public string Cover
        {
            get; set;
        }

        public Action<string> SendVideoRecordToCompareAction { get; set; }

        public Action<string> ToggleButtonContentAction { get; set; }

        public Action<bool> ToggleButtonIsCheckedAction { get; set; }

        public Action<bool> ToggleButtonEnableAction { get; set; }

        public Func<Task> StopVideoCompareAction { get; set; }

        public Action StopVideoCompareNotifyAction { get; set; }

        public BaseVideoViewModel BaseVideoViewModel { get; set; }

        public VideoCompareData(BaseVideoViewModel viewModel, string fileName, Action<string> sendVideoRecordToCompareAction, Action<string> toggleButtonContentAction,
            Action<bool> toggleButtonIsCheckedAction, Action<bool> toggleButtonEnableAction, Func<Task> stopVideoCompareAction, Action stopVideoCompareNotifyAction)
        {
            BaseVideoViewModel = viewModel;
            FileName = fileName;
            SendVideoRecordToCompareAction = sendVideoRecordToCompareAction;
            ToggleButtonContentAction = toggleButtonContentAction;
            ToggleButtonIsCheckedAction = toggleButtonIsCheckedAction;
            ToggleButtonEnableAction = toggleButtonEnableAction;
            StopVideoCompareAction = stopVideoCompareAction;
            StopVideoCompareNotifyAction = stopVideoCompareNotifyAction;
        }

        public void StartVideoCompareTimers()
        {
            // A new timer is created on each start, and its 1000 ms interval makes one tick a
            // second. Elapsed fires on a thread-pool thread, so UI updates are marshalled with
            // Execute.
            VideoCompareTimer = new System.Timers.Timer(1000);
            VideoCompareTimer.Elapsed += new ElapsedEventHandler((sender, e) =>
            {
                // Trace: 15 becomes 14 and shows "14s" with the button disabled; at 10 it is
                // enabled; the tick after "0s" resets the count and stops with sending.
                if (recordSec > 0)
                {
                    recordSec--;
                    Execute.BeginOnUIThread(() =>
                    {
                        ToggleButtonContentAction?.Invoke(recordSec.ToString() + "s");

                        ToggleButtonEnableAction?.Invoke(recordSec <= recordMinSec);
                    });
                }
                else
                {
                    recordSec = 15;
                    Execute.BeginOnUIThread(() =>
                    {
                        StopVideoCompareTimers(true);
                    });
                }
            });
            VideoCompareTimer.Start();
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it, and the send and notify steps
        /// may complete after it returns.
        /// </summary>
        public async void StopVideoCompareTimers(bool isSend = true)
        {
            // The button reset runs first and nulls its delegates, so a tick that is queued later
            // invokes nothing through them.
            ProcessAndCleanToggleButtonAction();

            if (VideoCompareTimer != null)
            {
                VideoCompareTimer?.Stop();
                VideoCompareTimer = null;
            }

            ConsoleManager.WriteDebug($"StopVideoCompareTimers:{isSend}==停止对比");
            // 先停止对比
            await StopVideoCompareAction?.Invoke();

            //此时才发送通知对方服务器发送数据
            if (isSend)
            {
                // When isSend is false, only the button reset and the stop callback run; no file
                // is sent and no end notification is raised.
                ConsoleManager.WriteDebug($"StopVideoCompareTimers:{isSend}==发送对比");
                // 再发送对比
                SendVideoRecordToCompareAction?.Invoke(FileName);

                // 通知结束
                StopVideoCompareNotifyAction?.Invoke();
            }
        }

        /// <summary>
        /// The button is set back to unchecked, enabled and its default label before the three
        /// delegates are cleared, so these final calls still reach the view.
        /// </summary>
        private void ProcessAndCleanToggleButtonAction()
        {
            ToggleButtonIsCheckedAction?.Invoke(false);

            // Toggle enable
            ToggleButtonEnableAction?.Invoke(true);

            // Toggle button content
            ToggleButtonContentAction?.Invoke("视频对比");

            // 置空委托，因为如果持有了VM的事件，会内存泄露VM
            ToggleButtonContentAction = null;
            ToggleButtonIsCheckedAction = null;
            ToggleButtonEnableAction = null;
        }
    }

}
