/*
 * IMessenger message carrying one BaseVideoViewModel, fixed by the constructor because VideoModel
 * has no setter.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class MenuCheckedEventBus : IMessenger
    {
        public MenuCheckedEventBus(BaseVideoViewModel baseVideoViewModel)
        {
            VideoModel = baseVideoViewModel;
        }

        public BaseVideoViewModel VideoModel { get; }
    }
}
