/*
 * Code-behind that only loads the XAML layout of the DICOM history view.
 */
namespace CybeLix.RenbeNor.DicomModule
{
    /// <summary>
    /// DicomHistoryView.xaml 的交互逻辑
    /// </summary>
    public partial class DicomHistoryView
    {
        public DicomHistoryView()
        {
            InitializeComponent();
        }
    }
}
