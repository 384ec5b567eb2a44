using System.Windows;
using System.Windows.Controls;

namespace CybeLix.CustomCtlLibrary.Controls
{
    /// <summary>
    /// 可取消选中的单选按钮：再次点击已选中的按钮会取消选中；FinalChecked 为点击后的最终状态
    /// </summary>
    public class CancelableRadioButton : RadioButton
    {
        public static readonly DependencyProperty FinalCheckedProperty = DependencyProperty.Register(
            nameof(FinalChecked), typeof(bool?), typeof(CancelableRadioButton), new PropertyMetadata(false));

        public bool? FinalChecked
        {
            get => (bool?)GetValue(FinalCheckedProperty);
            set => SetValue(FinalCheckedProperty, value);
        }

        protected override void OnToggle()
        {
            if (IsChecked == true)
                SetCurrentValue(IsCheckedProperty, false);
            else
                base.OnToggle();
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            FinalChecked = true;
            base.OnChecked(e);
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            FinalChecked = false;
            base.OnUnchecked(e);
        }
    }
}
