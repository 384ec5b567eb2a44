using System.Windows;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // The bootstrapper takes Application.Current and starts the program on Startup.
            new AppBootstrapper();
        }
    }
}
