/*
 * Holds one shortcut entry's order, visibility, name and image for data binding. Each setter
 * raises PropertyChanged only when the value actually changes, so repeated assignments of the same
 * value do not refresh bound views.
 */
using Caliburn.Micro;
using System.ComponentModel;

namespace CybeLix.RenbeNor
{
    public class AppShortcutModel : PropertyChangedBase
    {
        private int _order;
        private string _shortcutName;
        private string _shortcutImg;

        public int Order
        {
            get
            {
                return _order;
            }

            set
            {
                if (_order == value)
                {
                    return;
                }

                _order = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Order)));
            }
        }

        public bool Show
        {
            get
            {
                return _show;
            }

            set
            {
                if (_show == value)
                {
                    return;
                }

                _show = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Show)));
            }
        }

        public string ShortcutName
        {
            get
            {
                return _shortcutName;
            }

            set
            {
                // Names are compared ordinally, so a change in letter case counts as a change and
                // raises the notification.
                if (string.Equals(_shortcutName, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _shortcutName = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShortcutName)));
            }
        }

        public string ShortcutImg
        {
            get
            {
                return _shortcutImg;
            }

            set
            {
                if (string.Equals(_shortcutImg, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _shortcutImg = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShortcutImg)));
            }
        }

        /// <summary>
        /// New shortcuts are visible until Show is set to false. The field initializer runs before
        /// any constructor, so no notification is raised for this default.
        /// </summary>
        private bool _show = true;

    }
}
