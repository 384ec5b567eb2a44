using Newtonsoft.Json;
using System.Collections.Generic;

namespace TIM
{
    /// <summary>
    /// 消息
    /// </summary>
    public class Message
    {
        /// <summary>
        /// Each element is created as its own subclass by elem_type.
        /// </summary>
        [JsonProperty("message_elem_array", ItemConverterType = typeof(ElemConverter))]
        public List<Elem> Message_Elem_Array { get; set; }

        [JsonProperty("message_conv_id")]
        public string Message_Conv_Id { get; set; }

        [JsonProperty("message_conv_type")]
        public TIMConvType Message_Conv_Type { get; set; }

        [JsonProperty("message_sender")]
        public string Message_Sender { get; set; }

        /// <summary>
        /// Absent keys read as defaults: the time as 0 and the flags below as false.
        /// </summary>
        [JsonProperty("message_server_time")]
        public long Message_Server_Time { get; set; }

        [JsonProperty("message_is_from_self")]
        public bool Message_Is_From_Self { get; set; }

        [JsonProperty("message_is_read")]
        public bool Message_Is_Read { get; set; }

        /// <summary>
        /// Kept as long, because narrowing to int overflows ids above 2,147,483,647.
        /// </summary>
        [JsonProperty("message_unique_id")]
        public long Message_Unique_Id { get; set; }

        /// <summary>
        /// 发送时的本地编号，不参与Json
        /// </summary>
        [JsonIgnore]
        public int Client_Send_Self_Id { get; set; }
    }
}
