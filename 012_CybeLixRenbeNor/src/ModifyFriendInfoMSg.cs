/*
 * IMessenger message carrying a list of UserProfileInfoEntity. The constructor stores the caller's
 * list reference rather than a copy.
 */
using MELRAVO.IM.Conversation.Demo.Events;
using System.Collections.Generic;

namespace CybeLix.RenbeNor
{
    public class ModifyFriendInfoMsg : IMessenger
    {
        public List<UserProfileInfoEntity> ProfileInfoEntities { get; set; }

        public ModifyFriendInfoMsg(List<UserProfileInfoEntity> userProfileInfoEntities)
        {
            ProfileInfoEntities = userProfileInfoEntities;
        }
    }
}
