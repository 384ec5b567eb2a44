/*
 * Code-behind for a CustomWindow whose constructor only loads its XAML-defined content through
 * InitializeComponent.
 */
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// AddFriendView.xaml 的交互逻辑
    /// </summary>
    public partial class AddFriendView : CustomWindow
    {
        public AddFriendView()
        {
            InitializeComponent();
        }
    }
}
