/*
 * Code-behind that only loads the XAML layout of the DICOM data view.
 */
namespace CybeLix.RenbeNor.DicomModule
{
    /// <summary>
    /// DicomDataView.xaml 的交互逻辑
    /// </summary>
    public partial class DicomDataView
    {
        public DicomDataView()
        {
            InitializeComponent();
        }
    }
}
