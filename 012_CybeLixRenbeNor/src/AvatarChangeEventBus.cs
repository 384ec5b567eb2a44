/*
 * Message implementing IMessenger that carries a single avatar string, set through the
 * constructor.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class AvatarChangeEventBus : IMessenger
    {
        public string Avatar { get; set; }

        public AvatarChangeEventBus(string avatar)
        {
            Avatar = avatar;
        }
    }
}
