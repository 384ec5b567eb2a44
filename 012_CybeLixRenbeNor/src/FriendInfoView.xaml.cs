/*
 * Code-behind for the friend info control, whose constructor only loads the layout declared in the
 * XAML.
 */
using Caliburn.Micro;
using System.Windows.Controls;

using System.Windows;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// FriendInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class FriendInfoView : UserControl
    {
        public FriendInfoView()
        {
            InitializeComponent();
        }
    }
}
