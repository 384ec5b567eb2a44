/*
 * IMessenger message carrying a single visibility flag, IsVisibility, set by its constructor.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class MainWindowVisibilityMsg : IMessenger
    {
        public bool IsVisibility { get; set; }

        public MainWindowVisibilityMsg(bool isVisibility)
        {
            IsVisibility = isVisibility;
        }
    }
}
