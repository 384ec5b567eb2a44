using System.Windows.Input;
using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor.EventBus
{
    /// <summary>
    /// 对讲按键消息：远端按下/抬起 Key，IsRemoteClose 时重新挂键盘钩子
    /// </summary>
    public class VoiceAnyKeyMsg : IMessenger
    {
        /// <summary>
        /// The three fields are independent. Key defaults to Key.None.
        /// </summary>
        public bool IsRemoteClose { get; set; }

        public bool RemoteKeyDown { get; set; }

        public Key Key { get; set; }
    }
}
