/*
 * Shows an end-of-consultation notice that closes itself about four seconds after activation. The
 * constructor fixes the title and a timestamp; OnActivateAsync starts a one-second countdown and
 * OnDeactivateAsync stops it, so the timer exists only while the screen is active.
 */
using Caliburn.Micro;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
namespace CybeLix.RenbeNor
{
    public class ConfCloseNotifyViewModel : Screen
    {
        #region Binding Properties
        string descreTitle;
        public string DescreTitle
        {
            get { return descreTitle; }
            set
            {
                if (string.Equals(descreTitle, value, StringComparison.Ordinal))
                {
                    return;
                }
                descreTitle = value;
                base.OnPropertyChanged(new PropertyChangedEventArgs(nameof(DescreTitle)));
            }
        }
        string descrieDate;
        public string DescrieDate
        {
            get { return descrieDate; }
            set
            {
                if (string.Equals(descrieDate, value, StringComparison.Ordinal))
                {
                    return;
                }
                descrieDate = value;
                base.OnPropertyChanged(new PropertyChangedEventArgs(nameof(DescrieDate)));
            }
        }
        #endregion

        public ConfCloseNotifyViewModel()
        {
            DescreTitle = "本次会诊已经结束";
            // The timestamp is taken when the view model is created, not when it is shown.
            DescrieDate = "结束时间:" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
        System.Timers.Timer closeTimer;
        protected override Task OnActivateAsync(CancellationToken cancellationToken)
        {
            StartCloseTimer();
            return base.OnActivateAsync(cancellationToken);
        }
        protected override Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            StopCloseTimer();
            return base.OnDeactivateAsync(close, cancellationToken);
        }
        void StartCloseTimer()
        {
            
            try
            {
                // The null check keeps a second timer from being created if activation happens
                // again while one still exists.
                if (closeTimer == null)
                {
                    closeTimer = new System.Timers.Timer(1000);
                    // A local captured by the handler: it goes 4, 3, 2, 1, then 0 on the fourth
                    // tick, the first value below 1.
                    int smsTimer = 4;
                    closeTimer.Elapsed += new System.Timers.ElapsedEventHandler((s, e) =>
                    {
                        smsTimer -= 1;

                        if (smsTimer < 1)
                        {
                            // The timer is stopped first so no further ticks fire, and the close
                            // is sent to the UI thread because Elapsed runs on a thread-pool
                            // thread.
                            StopCloseTimer(); Execute.OnUIThread(async () => { await TryCloseAsync(); });
                        }
                    });
                    closeTimer.Start();
                }
            }
            catch (Exception ex)
            {
                // If creating or starting the timer throws, the notice closes at once instead of
                // staying open.
                Execute.OnUIThread(async () => { await TryCloseAsync(); });
                Console.WriteLine(ex.ToString());
            }
        }
        void StopCloseTimer()
        {
            // The null check turns the second call, made by deactivation after a countdown close,
            // into a no-op.
            if (closeTimer != null)
            {
                closeTimer.Stop();
                closeTimer.Close();
                closeTimer.Dispose();
                closeTimer = null;
            }
        }

    }
}
