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

    }
}
