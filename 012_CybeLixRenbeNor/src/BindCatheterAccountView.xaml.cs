using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 绑定介入会议视图
    /// </summary>
    public partial class BindCatheterAccountView : CustomWindow
    {
        /// <summary>
        /// Only the window shell. Caliburn.Micro pairs it with BindCatheterAccountViewModel by
        /// name, and the logic lives there.
        /// </summary>
        public BindCatheterAccountView()
        {
            InitializeComponent();
        }
    }
}
