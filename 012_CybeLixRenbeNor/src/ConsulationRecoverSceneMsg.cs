/*
 * IMessenger message with no fields, so only its type tells it apart.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class ConsulationRecoverSceneMsg : IMessenger
    {
        public ConsulationRecoverSceneMsg()
        {
        }
    }
}
