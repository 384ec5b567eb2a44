/*
 * A shared lifecycle contract, so callers can drive file playback and pushed-stream voice playback
 * the same way.
 */
namespace AudioCore
{
    /// <summary>
    /// 语音播放器的基础接口,定义了语音播放器的常规生命周期方法
    /// 包括启动、停止、暂停和恢复功能，以及处理接收到的语音数据的方法。
    /// </summary>
    public interface IVoicePlayer
    {
        void Play();

        void Stop();

        void Pause();

        void Resume();

        void OnDataReceived(byte[] voiceDatas, int length);
    }
}
