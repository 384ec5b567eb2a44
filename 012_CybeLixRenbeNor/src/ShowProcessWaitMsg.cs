/*
 * IMessenger message carrying one text message string, set by its constructor.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class ShowProcessWaitMsg:IMessenger
    {
        public string Message { get; set; }

        public ShowProcessWaitMsg(string message)
        {
            Message = message;
        }
    }
}
