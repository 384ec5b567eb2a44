/*
 * Code-behind for the consultation record list view; it only loads the XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ConsultationRecordView.xaml 的交互逻辑
    /// </summary>
    public partial class ConsultationRecordView : UserControl
    {
        public ConsultationRecordView()
        {
            InitializeComponent();
        }
    }
}
