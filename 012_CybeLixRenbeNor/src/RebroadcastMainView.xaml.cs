/*
 * Window code-behind that only loads its XAML content through InitializeComponent, deriving from
 * CustomWindow rather than Window.
 */
using System.Printing.IndexedProperties;
using System.Resources;
using System.Windows.Threading;
using System.Windows;
using System.Drawing.Printing;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// RebroadcastMainView.xaml 的交互逻辑
    /// </summary>
    public partial class RebroadcastMainView : CustomWindow
    {



        public RebroadcastMainView()
        {
            InitializeComponent();
        }

    }
}
