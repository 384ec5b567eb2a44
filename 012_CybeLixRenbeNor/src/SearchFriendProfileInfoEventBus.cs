/*
 * Holds a list of TIM UserProfile objects. Unlike most neighbouring message types, it does not
 * implement IMessenger.
 */
using System.Collections.Generic;
using TIM;

namespace CybeLix.RenbeNor
{
    public class SearchFriendProfileInfoEventBus
    {
        public List<UserProfile> UserProfiles { get; set; }

        public SearchFriendProfileInfoEventBus(List<UserProfile> userProfiles)
        {
            UserProfiles = userProfiles;
        }
    }
}
