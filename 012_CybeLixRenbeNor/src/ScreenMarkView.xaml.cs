using System.Windows.Controls;

namespace CybeLix.RenbeNor;

/// <summary>
/// ScreenMarkView.xaml 的交互逻辑
/// </summary>
public partial class ScreenMarkView : UserControl
{
    /// <summary>
    /// 构造函数
    /// </summary>
    public ScreenMarkView()
    {
        // Builds the XAML-defined drawing surface that ScreenMarkViewModel drives.
        InitializeComponent();
    }
}
