/*
 * Extends Caliburn.Micro's WindowManager with a dialog call that applies the application resource
 * ShadeWindowStyle. When an owner screen is given, its view is resolved to the hosting Window, and
 * the dialog copies that window's position and rendered size so it covers the owner. The settings
 * travel as an ExpandoObject whose properties WindowManager applies to the created window.
 */
using System;
using System.Windows;
using Caliburn.Micro;
using System.Windows.Controls;
using System.Windows.Media;
using System.Threading.Tasks;
using System.Windows.Markup;
using System.Windows.Media.TextFormatting;

namespace CybeLix.RenbeNor
{
    public class WindowAccessor : WindowManager
    {
        /// <summary>
        /// Gets the window.
        /// </summary>
        /// <param name="visual">The visual.</param>
        private Window GetParentWindow(Visual visual)
        {
            if (visual is Window)
            {
                return (Window)visual;
            }
            try
            {
                return Window.GetWindow(visual);
            }
            catch
            {
                // Any exception from Window.GetWindow, such as for a null view, yields null, so
                // the dialog opens with default placement.
                return null;
            }
        }

        public async Task<bool?> ShowShadeDialogAsync(object rootModel, object context = null, Screen owner = null)
        {
            dynamic settings = new System.Dynamic.ExpandoObject();
            settings.Style = Application.Current.FindResource("ShadeWindowStyle") as Style;
            settings.SizeToContent = SizeToContent.Manual;

            if(owner != null)
            {
                var window = GetParentWindow(owner.GetView() as Visual);
                if (window != null)
                {
                    settings.Left = window.Left;
                    settings.Top = window.Top;
                    settings.Width = ((FrameworkElement)window).ActualWidth;
                    settings.Height = ((FrameworkElement)window).ActualHeight;
                }
            }
            return await ShowDialogAsync(rootModel, context, settings);
        }
    }
}
