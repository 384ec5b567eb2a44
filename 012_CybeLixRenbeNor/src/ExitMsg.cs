/*
 * IMessenger message carrying a single ExitMode value chosen at construction.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class ExitMsg : IMessenger
    {
        public ExitMode ExitMode { get; set; }

        public ExitMsg(ExitMode exitMode)
        {
            ExitMode = exitMode;
        }
    }
}
