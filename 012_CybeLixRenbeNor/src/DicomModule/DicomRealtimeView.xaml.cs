/*
 * Code-behind that only loads the XAML-defined real-time DICOM view.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor.DicomModule
{
    public partial class DicomRealtimeView : UserControl
    {
        public DicomRealtimeView()
        {
            InitializeComponent();
        }
    }
}
