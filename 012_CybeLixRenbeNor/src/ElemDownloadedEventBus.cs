/*
 * Message implementing IMessenger that pairs a conversation id string with a long message id; the
 * constructor takes convId first.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class ElemDownloadedEventBus : IMessenger
    {
        public long MessageId { get; set; }

        public string ConvId { get; set; }


        public ElemDownloadedEventBus(string convId, long messageId)
        {
            ConvId = convId;
            MessageId = messageId;
        }
    }
}
