using System.Collections.Generic;
using System.Threading.Tasks;

namespace RenbeNor.Domain
{
    /// <summary>
    /// Consultation rooms, meetings and procedure scores. Room ids are uint here but int in
    /// ITimRepository.RemoveUserAsync, so cast when passing between them.
    /// </summary>
    public interface IConduitRepository
    {
        /// <summary>
        /// 管路评分修改备注
        /// </summary>
        /// <param name="scoreId">评分Id</param>
        /// <param name="remark">备注信息</param>
        /// <returns></returns>
        Task<BaseDataResponse> EditScoreRemarkAsync(int scoreId, string remark);
        /// <summary>
        /// 获取会诊信息列表
        /// </summary>
        /// <param name="userPhone">用户手机号</param>
        /// <returns>消息列表</returns>
        Task<BaseDataResponse<List<ConsultationInfo>>> GetConduitMessageAsync(string userPhone);

        /// <summary>
        /// 管路评分列表查询
        /// </summary>
        /// <param name="scoreType">管路类型</param>
        /// <param name="hospitalId">医院id</param>
        /// <param name="disciplineId">科室id</param>
        /// <param name="catheterRoomId">导管室Id</param>
        /// <param name="provinceId">省Id</param>
        /// <param name="cityId">市Id</param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <returns></returns>
        Task<BaseDataResponse<PageResponse<ConsultatPoint>>> GetScoreListAsync(ScoreType scoreType = ScoreType.None, int hospitalId = 0, int disciplineId = 0, int catheterRoomId = 0, int provinceId = 0, int cityId = 0, int pageIndex = 0, int pageSize = 20);
        /// <summary>
        /// 管路评分筛选
        /// </summary>
        /// <returns></returns>
        Task<BaseDataResponse<ScoreSearchListResponse>> GetScoreSelectAsync();
        /// <summary>
        /// 加入会诊
        /// </summary>
        /// <param name="userPhone"></param>
        /// <param name="roomId"></param>
        /// <returns></returns>
        Task<BaseDataResponse> JoinRoomAsync(string userPhone, uint roomId);
        /// <summary>
        /// 创建会诊房间
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="roomId"></param>
        /// <param name="signals"></param>
        /// <param name="catheterId"></param>
        /// <returns></returns>
        Task<BaseDataResponse> CreateRoomAsync(string groupId, uint roomId, string[] signals, int catheterId);
        /// <summary>
        /// 销毁会诊房间
        /// </summary>
        /// <param name="groupId"></param>
        /// <param name="talkingTime"></param>
        /// <param name="sdkAppId"></param>
        /// <returns></returns>
        Task<BaseDataResponse> DestoryRoomAsync(string groupId, string talkingTime, string sdkAppId);

        /// <summary>
        /// 发起会诊
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="catheterId"></param>
        /// <param name="signals"></param>
        /// <param name="content"></param>
        /// <param name="receivers"></param>
        /// <returns></returns>
        Task<BaseDataResponse<CreateVideoMeeting>> CreateVideoMeetingAsync(string sender ,int catheterId ,
        List<int> signals ,object content, List<string> receivers);      
        
        /// <summary>
        /// 获取会诊详情
        /// </summary>
        /// <returns></returns>
        Task<BaseDataResponse<PageResponse<ConsultationInfoEx>>> GetConsultationInfoExListAsync();

        /// <summary>
        /// 获取会诊状态
        /// </summary>
        /// <returns></returns>
        Task<BaseDataResponse<ConsulationStatusInfo>> GetConsulationStatusInfoAsync(int videoMeetingId);
    }
}
