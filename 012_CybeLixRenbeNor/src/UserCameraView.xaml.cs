/*
 * Hosts the camera playback view for one meeting participant and only loads its markup.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 会议室摄像头播放控件
    /// </summary>
    public partial class UserCameraView : UserControl
    {
        public UserCameraView()
        {
            InitializeComponent();
        }

    }

}
