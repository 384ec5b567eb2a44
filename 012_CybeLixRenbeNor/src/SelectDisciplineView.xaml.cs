/*
 * Window code-behind with no logic of its own; it only builds its XAML content through
 * InitializeComponent.
 */
using System.Windows.Controls;
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// SelectDisciplineView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectDisciplineView : CustomWindow
    {
        public SelectDisciplineView()
        {
            InitializeComponent();
        }
    }
}
