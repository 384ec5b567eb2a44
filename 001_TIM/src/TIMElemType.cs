namespace TIM
{
    /// <summary>
    /// ./Message 的消息元素类型
    /// </summary>
    public enum TIMElemType
    {
        /// <summary>
        /// Element type codes are fixed by the IM layer; do not renumber or reorder them.
        /// </summary>
        kTIMElem_Text = 0,         ///< 文本消息 ，支持文本格式为 UTF-8 的文本内容
        kTIMElem_Image = 1,        ///< 图片消息 ，em该品格式不限制
        kTIMElem_Sound = 2,        ///< 声音消息 ， 该声音格式为AMR的格式
        kTIMElem_Custom = 3,       ///< 自定义消息 ， 可以携带自定义数据可以整理为 JSON 格式的字符串
        kTIMElem_File = 4,         ///< 文件消息 ，文件依据各国法律不可发任何无版权资源
        kTIMElem_GroupTips = 5,    ///< 群Tips消息（排除了业务侧被忽略的信息，[参考](https://cloud.tencent.com/document/product/269/32458#TIMGroupTipsElem)）
        kTIMElem_Face = 6,         ///< 表情消息
        kTIMElem_Location = 7,     ///< 地理位置信息
        kTIMElem_GroupReport = 8,  ///< 群系统消息
        kTIMElem_Video = 9,        ///< 视频消息， v3.0之后支持。该格式应为mp4格式，支持状况可依客户端决定
        kTIMElem_FriendChange = 10, ///< 关系链人数变更通知， v3.2 之后支持。SDK 主动拉取关系链人数，开发者无需处理，[参考](https://cloud.tencent.com/document/product/269/32458#TIMFriendshipChangedElem)
        kTIMElem_ProfileChange = 11, ///< 资料变更通知，v3.2 之后支持。SDK 主动拉取资料人数，开发者无需处理，[参考](https://cloud.tencent.com/document/product/269/32458#TIMProfileChangedElem)
        TIM_ELEM_TYPE_TEXT = kTIMElem_Text,
        TIM_ELEM_TYPE_IMAGE = kTIMElem_Image,
        TIM_ELEM_TYPE_SOUND = kTIMElem_Sound,
        TIM_ELEM_TYPE_CUSTOM = kTIMElem_Custom,
        TIM_ELEM_TYPE_VIDEO = kTIMElem_Video,
    }
}
