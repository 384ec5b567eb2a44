/*
 * Message implementing IMessenger that carries one UserProfileInfoEntity, stored by its
 * constructor in the settable ProfileEntity property.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class CreateOrUpdateConvEventBus : IMessenger
    {
        public UserProfileInfoEntity ProfileEntity { get; set; }

        public CreateOrUpdateConvEventBus(UserProfileInfoEntity userProfileInfoEntity)
        {
            ProfileEntity = userProfileInfoEntity;
        }
    }
}
