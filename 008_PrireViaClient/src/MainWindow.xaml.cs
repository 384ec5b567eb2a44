/*
 * Code-behind of the update window; its Loaded handler forwards to the view model's
 * WindowLoadedCommand, which starts the download.
 */
using System.Windows;
using System.Windows.Controls;

namespace PrireVia.Client
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            (DataContext as MainWindowViewModel)?.WindowLoadedCommand.Execute(null);
        }

    }
}
