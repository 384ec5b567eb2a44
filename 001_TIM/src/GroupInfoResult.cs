/*
 * Per-group result of a group-info query: a code and description alongside the group's details,
 * under get_groups_info_result_* keys.
 */
using Newtonsoft.Json;

namespace TIM
{
    public class GroupInfoResult
    {
        [JsonProperty("get_groups_info_result_code")]
        public int ResultCode { get; set; }

        [JsonProperty("get_groups_info_result_desc")]
        public string ResultDesc { get; set; }

        [JsonProperty("get_groups_info_result_info")]
        public GroupDetailInfo ResultInfo { get; set; }
    }
}
