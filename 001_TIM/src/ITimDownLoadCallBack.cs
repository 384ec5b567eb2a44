/*
 * Reports a download by conversation id and message unique id through DownloadComplate.
 */
namespace TIM
{
    public interface ITimDownLoadCallBack
    {
        void DownloadComplate(string convId, long messgaeUniqueId);
    }
}
