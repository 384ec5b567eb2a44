/*
 * Code-behind for the import dialog window; the constructor only loads the XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ImportLocalSignalWinView.xaml 的交互逻辑
    /// </summary>
    public partial class ImportLocalSignalWinView : CustomWindow
    {
        public ImportLocalSignalWinView()
        {
            InitializeComponent(); 
        }
    }
}
