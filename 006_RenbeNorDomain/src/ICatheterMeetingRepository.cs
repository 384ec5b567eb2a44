using System.Threading.Tasks;

using RenbeNor.Domain;

namespace RenbeNor.Domain
{
    /// <summary>
    /// Binding between the signed-in catheter room and consultation initiators; Init, End and
    /// UnBind take no id, so they act on the current session's binding.
    /// </summary>
    public interface ICatheterMeetingRepository
    {
        /// <summary>
        /// 绑定
        /// </summary>
        /// <param name="catheterRoomUserPhone">导管室用户Id</param>
        /// <returns>BaseDataResponse</returns>
        Task<BaseDataResponse> Bind2MeetingInitiatorAsync(string catheterRoomUserPhone);


        /// <summary>
        /// 获取导管室绑定的所有会议发起人
        /// </summary>
        /// <returns>用户列表</returns>
        Task<BaseDataResponse<CatheterBindedConsulator>> GetCatheterBindedConsulatorsAsync();

        /// <summary>
        /// 初始化会议分配
        /// </summary>
        /// <returns>BaseDataResponse</returns>
        Task<BaseDataResponse> InitMeetingAsync();

        /// <summary>
        /// 结束分配
        /// </summary>
        /// <returns>BaseDataResponse</returns>
        Task<BaseDataResponse> EndMeetingAsync();

        /// <summary>
        /// 取消绑定
        /// </summary>
        /// <returns>BaseDataResponse</returns>
        Task<BaseDataResponse> UnBind2MeetingInitiatorAsync();
    }
}
