/*
 * IMessenger message carrying an untyped list of event objects, stored by reference.
 */
using System.Collections.Generic;
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class TrackReportMsg : IMessenger
    {
        public List<object> Events { get; set; }

        public TrackReportMsg(List<object> events)
        {
            Events = events;
        }
    }
}
