/*
 * Shows a modal dialog with a title and message text, optionally centred over the window holding a
 * given element, and closes it when its button is clicked.
 */
using System.Windows;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ObvodexMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class ObvodexMessageBox : Window
    {
        public ObvodexMessageBox()
        {
            InitializeComponent();
        }

        public static void ShowMessage(string title, string message, object owner = null)
        {

            ObvodexMessageBox messageBox = new ObvodexMessageBox();
            messageBox.TBTitle.Text = title;
            messageBox.TBContent.Text = message;
            if (owner != null)
            {
                // The owner is used only as a FrameworkElement; the window hosting it becomes the
                // dialog's owner so CenterOwner can position the dialog over it.
                Window parentWindow = GetWindow(owner as FrameworkElement);
                messageBox.Owner = parentWindow;
                messageBox.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            // ShowDialog blocks until the button closes the window, so ShowMessage returns only
            // after the user dismisses it.
            messageBox.ShowDialog();
        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

    public record MsgBoxPoint(double Left, double Top);

}
