using System.Collections.Generic;
using System.Threading.Tasks;
using RenbeNor.Domain;

namespace RenbeNor.Domain
{
    /// <summary>
    /// Messages are sent through the backend, not the IM SDK directly, so the sender does not need
    /// to be signed in to IM.
    /// </summary>
    public interface ITimRepository
    {
        /// <summary>
        /// 自建服务端发送腾讯IM消息
        /// </summary>
        /// <param name="sender">消息发送者</param>
        /// <param name="msgType">消息类型</param>
        /// <param name="receivers">消息接受者</param>
        /// <param name="content">消息内容</param>
        /// <returns>BaseDataResponse</returns>
        Task<BaseDataResponse> SendTimMessageAsync(string sender, int msgType, List<string> receivers, object content);

        /// <summary>
        /// 将用户从群聊中移除
        /// </summary>
        /// <param name="roomId">聊天室Id</param>
        /// <param name="userIds">用户Id(电话)列表</param>
        /// <returns>BaseDataResponse</returns>
        Task<BaseDataResponse> RemoveUserAsync(int roomId, List<string> userIds);
    }
}
