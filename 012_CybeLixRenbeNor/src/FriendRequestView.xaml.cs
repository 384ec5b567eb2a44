/*
 * Code-behind for the friend request control; its constructor only loads the XAML layout.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// FriendRequestView.xaml 的交互逻辑
    /// </summary>
    public partial class FriendRequestView : UserControl
    {
        public FriendRequestView()
        {
            InitializeComponent();
        }
    }
}
