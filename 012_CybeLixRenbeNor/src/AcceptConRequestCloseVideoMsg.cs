/*
 * Message type implementing IMessenger that carries a CustomConsultationInfo and a room owner
 * string. The parameterless constructor leaves both null, for callers that fill them through the
 * setters.
 */
using TIM;
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class AcceptConRequestCloseVideoMsg : IMessenger
    {
        public CustomConsultationInfo CustomConsultationInfo { get; set; }
        public string RoomOwner { get; set; }

        public AcceptConRequestCloseVideoMsg()
        {
        }

        public AcceptConRequestCloseVideoMsg(CustomConsultationInfo customConsultationInfo, string roomOwner)
        {
            RoomOwner = roomOwner;
            CustomConsultationInfo = customConsultationInfo;
        }
    }
}
