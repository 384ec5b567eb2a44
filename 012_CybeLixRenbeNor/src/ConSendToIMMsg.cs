/*
 * Message implementing IMessenger that carries one file path string given to its constructor.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class ConSendToIMMsg : IMessenger
    {
        public string FilePath { get; set; }

        public ConSendToIMMsg(string filePath)
        {
            FilePath = filePath;
        }
    }
}
