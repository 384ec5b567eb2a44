/*
 * Modal message box. Alert and Confirm each open a fresh MessageWindow, so the instance they are
 * called on acts only as a launcher and is never shown itself. Alert hides the cancel button.
 * Confirm returns true only when the confirm button set DialogResult to true, and any other way of
 * closing gives false.
 */
using System.Windows;

namespace PrireVia.Client
{
    public partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            InitializeComponent();
        }

        public void Alert(string message)
        {
            var window = new MessageWindow();
            window.btnCancel.Visibility = Visibility.Collapsed;
            window.tbMessage.Text = message;
            window.ShowDialog();
        }

        public bool Confirm(string message)
        {
            var window = new MessageWindow();
            window.tbMessage.Text = message;
            var s = window.ShowDialog();
            return s == null ? false : s ?? false;
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
