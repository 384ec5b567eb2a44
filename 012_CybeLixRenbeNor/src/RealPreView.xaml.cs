/*
 * Code-behind for the preview control; its only work is loading the XAML layout through
 * InitializeComponent.
 */
using RenbeNor.Domain;
using System.Windows;
using System.Windows.Controls;
using CybeLix.RenbeNor;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// RealPreView.xaml 的交互逻辑
    /// </summary>
    public partial class RealPreView : UserControl
    {
        public RealPreView()
        {
            InitializeComponent();
        }
    }
}
