using System;

namespace Albevan.HCNetSDK
{
    /// <summary>
    /// 语音对讲抽象模块
    /// 语音对讲的多种实现：补偿语音、双向语音、PC反向语音、对讲和多向语音对讲等语音对讲的其他实现方式。
    /// <para>
    /// 语音对讲模块：大多数设备都支持音视频编码。如果视频监控点支持视音频编码，则可以通过语音转发功能转发用于报警的语音消息。
    /// 语音对讲功能可以实现设备上所接PC和设备之间的实时语音传输。使用该功能，用户可以主动提供语音对讲接口，用于指挥或为用户提供强大的监控功能。
    /// </para>
    /// </summary>
    public interface IVoiceMrModule : IVoiceModule, IDisposable
    {
        /// <summary>
        ///  发送音频数据
        /// </summary>
        /// <param name="datas">实际的音频数据</param>
        void SendDataToDvr(byte[] datas);
    }
}
