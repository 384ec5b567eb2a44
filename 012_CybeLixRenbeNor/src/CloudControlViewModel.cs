/*
 * A Caliburn.Micro screen that passes mouse presses and releases on PTZ controls on to the
 * BaseVideoViewModel assigned to it.
 */
using Caliburn.Micro;
using System;

namespace CybeLix.RenbeNor
{
    public class CloudControlViewModel : Screen
    {

        private BaseVideoViewModel baseVideoViewModel;
        public BaseVideoViewModel BaseVideoViewModel
        {
            get { return baseVideoViewModel; }
            set
            {
                if (object.Equals(baseVideoViewModel, value))
                {
                    return;
                }

                baseVideoViewModel = value;
                NotifyOfPropertyChange(nameof(BaseVideoViewModel));
            }
        }

        public CloudControlViewModel()
        {
            DisplayName = "云台控制";
        }

        /// <summary>
        /// A press sends the PTZEnum value with 0 and a release sends it with 1. BaseVideoViewModel
        /// must be set first. Because the handler is async void, failures surface on the
        /// synchronization context.
        /// </summary>
        public async void MouseDownEvent(PTZEnum pTZEnum)
        {
            await BaseVideoViewModel.PTZControl((uint)pTZEnum, 0);
        }
        public async void MouseUpEvent(PTZEnum pTZEnum)
        {
            await BaseVideoViewModel.PTZControl((uint)pTZEnum, 1);
        }
    }
}
