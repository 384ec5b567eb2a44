using Caliburn.Micro;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 无会诊时返回值
    /// </summary>
    public class ReConnConsultationViewModel : Screen
    {
        private string _msg;
        public string Msg
        {
            get => _msg;
            set
            {
                if (string.Equals(_msg, value, StringComparison.Ordinal))
                {
                    return;
                }

                _msg = value;
                NotifyOfPropertyChange(nameof(Msg));
            }
        }
        /// <summary>
        /// Msg is the text shown in the prompt.
        /// </summary>
        public ReConnConsultationViewModel(string msg)
        {
            Msg = msg;
        }

        /// <summary>
        /// 重新加入会诊（由会诊视频设置），返回是否已重新进房
        /// </summary>
        public Func<Task<bool>> ReJoinFunc;

        public async Task ConfirmAsync()
        {
           // Confirm rejoins through ReJoinFunc; on success the consultation closes this prompt,
           // otherwise the text asks to retry and the prompt stays open.
           if (ReJoinFunc == null || !await ReJoinFunc())
               Msg = "重新加入失败，请重试！";
        }

        public async Task CancelAsync()
        {
            // Closing with false reports to the caller that the user declined.
            await this.TryCloseAsync(false);
        }
    }
}
