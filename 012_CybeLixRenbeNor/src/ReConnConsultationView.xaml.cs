/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ReConnConsultationView.xaml 的交互逻辑
    /// </summary>
    public partial class ReConnConsultationView : UserControl
    {
        public ReConnConsultationView()
        {
            InitializeComponent();
        }
    }
}
