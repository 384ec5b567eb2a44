/*
 * Holds a shortcut name typed into a dialog and closes with true on confirm or false on cancel, so
 * the caller can read ShortcutName after a true result.
 */
using Caliburn.Micro;
using System;
using System.Threading.Tasks;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor
{
    public class SetShortcutNameViewModel: Screen
    {
        #region 属性
        private string _shortcutName;
        public string ShortcutName
        {
            get
            {
                return _shortcutName;
            }
            set
            {
                // The ordinal comparison means only an exact character change raises a
                // notification, and null replacing null counts as equal.
                if (string.Equals(_shortcutName, value, StringComparison.Ordinal)) return;
                _shortcutName = value;
                NotifyOfPropertyChange(() => ShortcutName);
            }
        }
        #endregion

        #region 方法
        public async Task ConfirmAsync()
        {
            await this.TryCloseAsync(true);
        }

        public async Task CancelAsync()
        {
            await this.TryCloseAsync(false);
        }
        #endregion
    }
}
