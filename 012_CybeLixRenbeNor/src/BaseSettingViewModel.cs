/*
 * Abstract base for setting pages: each subclass supplies a fixed Index and shares a bindable
 * CanVisiblity value that notifies on change.
 */
using System.Windows;
using Caliburn.Micro;

namespace CybeLix.RenbeNor
{
    public abstract class BaseSettingViewModel : Screen
    {
        public abstract int Index { get; }

        private Visibility _canvisiblity;

		public Visibility CanVisiblity
		{
			get => _canvisiblity;
			set
			{
				if (_canvisiblity == value)
					return;

				_canvisiblity = value;

				NotifyOfPropertyChange(() => CanVisiblity);
			}
		}
	}
}
