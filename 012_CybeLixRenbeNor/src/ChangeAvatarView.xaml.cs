/*
 * Code-behind for the avatar-change window, which only loads its XAML markup.
 */
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// ChangeAvatarView.xaml 的交互逻辑
    /// </summary>
    public partial class ChangeAvatarView : CustomWindow
    {
        public ChangeAvatarView()
        {
            InitializeComponent();
        }
    }
}
