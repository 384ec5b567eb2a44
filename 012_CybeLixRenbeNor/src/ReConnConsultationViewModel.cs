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

        public async Task ConfirmAsync()
        {
           // Confirm only replaces the text with a retry message. The prompt stays open.
           Msg = "重新加入失败，请重试！";
        }

        public async Task CancelAsync()
        {
            // Closing with false reports to the caller that the user declined.
            await this.TryCloseAsync(false);
        }
    }
}
