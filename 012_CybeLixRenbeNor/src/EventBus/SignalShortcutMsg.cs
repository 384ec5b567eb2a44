using System.Collections.Generic;
using MELRAVO.IM.Conversation.Demo.Events;
using RenbeNor.Domain;

namespace CybeLix.RenbeNor.EventBus
{
    /// <summary>
    /// 场景/多画面信号消息，交给 CameraViewModel 打开设备或场景
    /// </summary>
    public class SignalShortcutMsg : IMessenger
    {
        public List<DeviceModel> Devices { get; }

        public ShortcutModel ShortItem { get; }

        public BaseVideoViewModel BaseVideo { get; }

        public VideoType Video { get; }

        /// <summary>
        /// Get-only, so it is fixed at construction. video defaults to Real and the other arguments
        /// are not null-checked.
        /// </summary>
        public SignalShortcutMsg(List<DeviceModel> devices, ShortcutModel shortItem, BaseVideoViewModel baseVideo, VideoType video = VideoType.Real)
        {
            Devices = devices;
            ShortItem = shortItem;
            BaseVideo = baseVideo;
            Video = video;
        }
    }
}
