/*
 * Caliburn.Micro conductor base holding several screens, one active at a time.
 */
using Caliburn.Micro;

namespace CybeLix.RenbeNor
{
    public class BaseFriendViewModel:Conductor<Screen>.Collection.OneActive
    {
        public BaseFriendViewModel()
        {
        }
    }
}
