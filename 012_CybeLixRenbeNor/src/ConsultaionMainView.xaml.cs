/*
 * Code-behind for a window that, on load, sizes itself to the full working-area height of its
 * screen and centres itself horizontally.
 */
using NativaMothod;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace CybeLix.RenbeNor
{
    public partial class ConsultaionMainView : Window
    {
        public ConsultaionMainView()
        {

            InitializeComponent();
            Loaded += ConsultaionMainView_Loaded;
        }

        private void ConsultaionMainView_Loaded(object sender, RoutedEventArgs e)
        {
            var rect = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle).Bounds;
            var workingArea = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(this).Handle).WorkingArea;
            var work = new Rect(0, 0, workingArea.Width / SystemScreen.ScaleX2, workingArea.Height / SystemScreen.ScaleY2);
            this.Height = work.Height;
            // Width is four thirds of the height plus 350; e.g. a scaled height of 900 gives 1200
            // + 350 = 1550.
            this.Width = work.Height * 4 / 3 + 350;
            // Centring uses the working-area width but the screen-bounds left, and Top always
            // lands on the screen top because Height equals work.Height.
            this.Left = (rect.Left) / SystemScreen.ScaleX2 + (work.Width - this.Width) / 2;
            this.Top = rect.Top / SystemScreen.ScaleY2 + (work.Height - this.Height) / 2;
        }
    }
}
