/*
 * Code-behind for the date selection window; the constructor only loads its XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// SelectDateView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectDateView : CustomWindow
    {
        public SelectDateView()
        {
            InitializeComponent();
        }
    }
}
