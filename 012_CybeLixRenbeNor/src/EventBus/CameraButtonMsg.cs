using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor.EventBus
{
    /// <summary>
    /// 摄像头工具栏按钮消息，ButtonText 为按钮文字（对比屏/结束对比屏）
    /// </summary>
    public class CameraButtonMsg : IMessenger
    {
        /// <summary>
        /// Text rather than a flag distinguishes compare from end compare.
        /// </summary>
        public string ButtonText { get; set; }
    }
}
