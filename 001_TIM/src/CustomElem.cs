/*
 * Defines a custom message element whose data string carries a serialized consultation payload.
 */
using Newtonsoft.Json;

namespace TIM
{
    /// <summary>
    /// 自定义消息
    /// </summary>
    public class CustomElem : Elem
    {
        [JsonProperty("custom_elem_data")]
        public string Custom_Elem_Data { get; set; }

        [JsonProperty("custom_elem_desc")]
        public string Custom_Elem_Desc { get; set; }

        [JsonProperty("custom_elem_ext")]
        public string Custom_Elem_Ext { get; set; }

        [JsonProperty("custom_elem_sound")]
        public string Custom_Elem_Sound { get; set; }


        /// <summary>
        /// Leaves all four strings null and Elem_Type unset, so Newtonsoft.Json can create
        /// instances without a consultation object.
        /// </summary>
        public CustomElem()
        {
           
        }

        /// <summary>
        /// 新建CustomElem
        /// </summary>
        /// <param name="customConsultationInfo"></param>
        public CustomElem(CustomConsultationInfo customConsultationInfo)
        {
            // The data is the consultation object's ToJsonString result. The other three strings
            // are set to empty rather than left null, and the inherited Elem_Type is tagged as
            // kTIMElem_Custom.
            this.Custom_Elem_Data = customConsultationInfo.ToJsonString();
            this.Custom_Elem_Sound = "";
            this.Custom_Elem_Ext = "";
            this.Custom_Elem_Desc="";
            this.Elem_Type = TIMElemType.kTIMElem_Custom;
        }
        
    }
}
