/*
 * Code-behind for a WPF user control whose constructor only loads the control's XAML-defined
 * content; it adds no logic of its own.
 */
using RenbeNor.Domain;
using Albevan.Privacy.WPF;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using CybeLix.RenbeNor;


namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ConCameraButtonView.xaml 的交互逻辑
    /// </summary>
    public partial class ConCameraButtonView : UserControl
    {
        public ConCameraButtonView()
        {
            InitializeComponent();
        }
    }
}
