/*
 * Code-behind whose constructor only loads the control's XAML markup and adds no other logic.
 */
using System.Windows.Controls;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// NewNvrMaterialView.xaml 的交互逻辑
    /// </summary>
    public partial class NewNvrMaterialView : UserControl
    {
        public NewNvrMaterialView()
        {
            InitializeComponent();
        }
    }
}
