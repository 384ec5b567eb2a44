/*
 * IMessenger message pairing a signal flag with the BaseVideoViewModel it concerns. Both
 * properties are get-only and fixed at construction.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class NoSignalStateChangeEventBus: IMessenger
    {
        public bool HasSignal { get; }

        public BaseVideoViewModel VideoModel { get; }

        public NoSignalStateChangeEventBus(bool hasSignal,BaseVideoViewModel videoModel)
        {
            HasSignal = hasSignal;
            VideoModel = videoModel;
        }
    }
}
