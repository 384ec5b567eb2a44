/*
 * Code-behind for the score search dialog window; its constructor only loads the XAML layout.
 */
using CybeLix.CustomCtlLibrary;

namespace CybeLix.RenbeNor;
/// <summary>
/// ScoreSearchFormView.xaml 的交互逻辑
/// </summary>
public partial class ScoreSearchFormView : CustomWindow
{
    public ScoreSearchFormView()
    {
        InitializeComponent();
    }
}
