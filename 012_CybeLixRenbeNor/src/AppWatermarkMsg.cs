/*
 * Message implementing IMessenger that carries one flag, Visible, set by its constructor and
 * writable afterwards.
 */
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor
{
    public class AppWatermarkMsg : IMessenger
    {
        /// <summary>
        /// 是否可见
        /// </summary>
        public bool Visible { get; set; }

        public AppWatermarkMsg(bool visible)
        {
            Visible = visible;
        }
    }
}
