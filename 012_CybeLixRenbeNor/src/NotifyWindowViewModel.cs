/*
 * View model for a notification dialog built on Caliburn.Micro's Screen. Callers choose alert or
 * confirm mode and the text, and the view binds Text, DisplayName and CancelVisibility. OkOrCancel
 * records the user's choice in MessageResult before closing the screen.
 */
using Caliburn.Micro;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace CybeLix.RenbeNor
{
    public class NotifyWindowViewModel : Screen
    {
        private readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private string _text = string.Empty;
        public string Text
        {
            get => _text;
            set
            {
                // The comparison is ordinal, and assigning the same text raises no change
                // notification.
                if (string.Equals(_text, value, StringComparison.Ordinal))
                {
                    return;
                }

                _text = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Text)));
            }
        }

        private NotifyWindowType messageType = NotifyWindowType.Alert;
        public NotifyWindowType MessageType
        {
            get => messageType;
            set
            {
                if (messageType == value) return;
                messageType = value;
                // CancelVisibility is derived from MessageType, so it must be re-announced
                // whenever the type changes.
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(CancelVisibility)));
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MessageType)));
            }
        }
        public Visibility CancelVisibility
        {
            get
            {
                return this.MessageType == NotifyWindowType.Confirm ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private NotifyWindowResult messageResult;
        public NotifyWindowResult MessageResult
        {
            get => messageResult;
            set
            {
                if (messageResult == value) return;
                messageResult = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MessageResult)));
            }
        }

        public NotifyWindowViewModel()
        {
            // Defaults to a question built around RenbeNorImage.Title with an empty caption, which
            // stays in place when neither Alert nor Confirm is called.
            this.Text = "确定退出" + RenbeNorImage.Title + "?";
            this.DisplayName = string.Empty;
        }
        public void Confirm(string messageBoxText, string caption = "")
        {
            MessageType = NotifyWindowType.Confirm;
            this.DisplayName = caption;
            this.Text = messageBoxText;
        }

        public void Alert(string messageBoxText, string caption = "")
        {
            // Leaves MessageType unchanged, so the cancel button stays hidden only if Confirm was
            // never called on this instance.
            this.DisplayName = caption;
            this.Text = messageBoxText;
        }
        public async Task OkOrCancel(NotifyWindowResult result)
        {
            // The result is stored before closing so code awaiting the dialog can read it
            // afterwards.
            this.MessageResult = result;
            await TryCloseAsync();
        }

    }
}
