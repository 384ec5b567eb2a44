/*
 * Code-behind for the playback-device binding window; it only loads its XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 绑定回放设备
    /// </summary>
    public partial class RelevanceBackDeviceView : CustomWindow
    {
        public RelevanceBackDeviceView()
        {
            InitializeComponent();
        }
    }
}
