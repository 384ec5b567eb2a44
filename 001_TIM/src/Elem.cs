using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace TIM
{
    /// <summary>
    /// 消息元素
    /// </summary>
    public class Elem
    {
        /// <summary>
        /// Subclasses do not set this themselves; set it before serializing, or the default 0 is
        /// written.
        /// </summary>
        [JsonProperty("elem_type")]
        public TIMElemType Elem_Type { get; set; }
    }

    /// <summary>
    /// 按elem_type创建对应的消息元素
    /// </summary>
    public class ElemConverter : JsonCreationConverter<Elem>
    {
        /// <summary>
        /// A new element subclass needs a case here; otherwise it is read as plain Elem and its own
        /// fields are dropped.
        /// </summary>
        protected override Elem Create(Type objectType, JObject jObject)
        {
            // A missing or null elem_type is read as 0.
            switch ((TIMElemType)(jObject.Value<int?>("elem_type") ?? 0))
            {
                case TIMElemType.kTIMElem_Text: return new TextElem();
                case TIMElemType.kTIMElem_Image: return new ImageElem();
                case TIMElemType.kTIMElem_Sound: return new SoundElem();
                case TIMElemType.kTIMElem_Custom: return new CustomElem();
                case TIMElemType.kTIMElem_Video: return new VideoElem();
                case TIMElemType.kTIMElem_FriendChange: return new FriendChangeElem();
                default: return new Elem();
            }
        }
    }
}
