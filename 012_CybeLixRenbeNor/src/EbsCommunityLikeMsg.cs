/*
 * Field-free IMessenger message; receivers can distinguish it only by its type.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class EbsCommunityLikeMsg : IMessenger
    {
        public EbsCommunityLikeMsg()
        {
        }
    }
}
