/*
 * Links a MenuButtonType flags value to a toggle button's checked state in both directions, with
 * the button's own flag passed as the converter parameter.
 */
using Infrastructure;
using System;
using System.Windows;
using System.Windows.Data;

namespace CybeLix.RenbeNor
{
    public class ToolButtonValueIsCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is MenuButtonType)
            {
                var menuButton = (MenuButtonType)value;
                // The parameter must be a MenuButtonType object, not a string, or the result is
                // false. Checked means every bit of the parameter is set in the value: e.g. a
                // value holding two flags is checked for either one, and a zero parameter is
                // always checked.
                if (parameter is MenuButtonType)
                {
                    var cmenuButton = (MenuButtonType)parameter;
                    if (menuButton.HasFlag(cmenuButton))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each write-back is logged with its inputs before it is converted.
            ConsoleManager.WriteInfo($"ToolButtonIsChecked:value=={value},targetType==={targetType},parameter==={parameter}");
            // Returns the parameter's flag when the button is checked and no flag when it is
            // unchecked.
            if (value is bool && !(bool)value)
            {
                return default(MenuButtonType);
            }
            // Any value other than false, including a non-bool, returns the parameter, which must
            // then be a MenuButtonType for this cast to succeed.
            return (MenuButtonType)parameter;
        }
    }
}
