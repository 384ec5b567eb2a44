/*
 * Loads the DICOM detail layout; the view model finds its WebView2 control by name.
 */
using Microsoft.Web.WebView2.Core;

namespace CybeLix.RenbeNor.DicomModule
{
    /// <summary>
    /// DicomDetailView.xaml 的交互逻辑
    /// </summary>
    public partial class DicomDetailView
    {
        public DicomDetailView()
        {
            InitializeComponent();
        }
    }
}
