using MELRAVO.IM.Conversation.Demo.Events;

namespace CybeLix.RenbeNor.EventBus
{
    /// <summary>
    /// 会诊摄像头工具栏消息
    /// </summary>
    public class ConCameraButtonMsg : IMessenger
    {
        /// <summary>
        /// Each Open/Exit pair is two separate bools that all default to false. Nothing stops both
        /// being set.
        /// </summary>
        public bool OpenBack { get; set; }

        public bool ExitBack { get; set; }

        public bool OpenCompare { get; set; }

        public bool ExitCompare { get; set; }

        public bool OpenTimeBar { get; set; }

        public bool ExitTimeBar { get; set; }

        public bool SendImageToCompare { get; set; }

        public bool DeleteCompareFile { get; set; }
    }
}
