/*
 * Holds the bindable state of one conversation list entry: its id, type, unread count, display
 * time, avatar, name and a short preview of the last message. Each property setter returns early
 * when the new value equals the stored one, so change notifications fire only on real changes. An
 * entry is built from an SDK ConvInfo, from a user profile when a one-to-one chat is opened
 * locally, or from a bare id treated as a group. UpdateChatConvInfo later refreshes the fields
 * that come from ConvInfo, and GetDateTime and GetLastMsgContent turn the raw timestamp and
 * message elements into the short strings shown.
 */
using Caliburn.Micro;
using System;
using System.Collections.Generic;
using TIM;
using Message = TIM.Message;

namespace CybeLix.RenbeNor
{
    public class MessageConvInfo : PropertyChangedBase
    {
        private string convId;
        public string ConvId
        {
            get { return convId; }
            set
            {
                // Ordinal comparison where null equals null, so assigning null to an unset id
                // raises no notification.
                if (string.Equals( convId, value))
                {
                    return;
                }
                convId = value;
                NotifyOfPropertyChange(nameof(ConvId));
            }
        }

        private TIMConvType convType;
        public TIMConvType ConvType
        {
            get { return convType; }
            set
            {
                if (convType == value)
                {
                    return;
                }
                convType = value;
                NotifyOfPropertyChange(nameof(ConvType));
            }
        }

        /// <summary>
        /// 未读数
        /// </summary>
        private int conv_Unread_Num;
        public int ConvUnReadNum
        {
            get { return conv_Unread_Num; }
            set
            {
                if (conv_Unread_Num == value)
                {
                    return;
                }
                conv_Unread_Num = value;
                NotifyOfPropertyChange(nameof(ConvUnReadNum));
            }
        }

        /// <summary>
        /// Holds display text produced by GetDateTime or by the profile constructor, such as HH:mm
        /// or yyyy/MM/dd, rather than a raw number.
        /// </summary>
        private string convActiveTime;
        /// <summary>
        /// 会话活跃时间，0时表示没有消息，时间戳
        /// </summary> 
        public string ConvActiveTime
        {
            get
            { return convActiveTime; }
            set
            {
                if (string.Equals(convActiveTime, value))
                {
                    return;
                }
                convActiveTime = value;
                NotifyOfPropertyChange(nameof(ConvActiveTime));
            }
        }

        private string identifier;
        public string Identifier
        {
            get
            { return identifier; }
            set
            {
                if (string.Equals(identifier, value))
                {
                    return;
                }
                identifier = value;
                NotifyOfPropertyChange(nameof(Identifier));
            }
        }

        private string identifierFaceUrl;
        public string IdentifierFaceUrl
        {
            get
            { return identifierFaceUrl; }
            set
            {
                if (string.Equals(identifierFaceUrl, value))
                {
                    return;
                }
                identifierFaceUrl = value;
                NotifyOfPropertyChange(nameof(IdentifierFaceUrl));
            }
        }

        private string nickName;
        public string NickName
        {
            get
            { return nickName; }
            set
            {
                if (string.Equals(nickName, value))
                {
                    return;
                }
                nickName = value;
                NotifyOfPropertyChange(nameof(NickName));
            }
        }

        private bool fromSelf;
        public bool FromSelf
        {
            get
            { return fromSelf; }
            set
            {
                if (fromSelf == value)
                {
                    return;
                }
                fromSelf = value;
                NotifyOfPropertyChange(nameof(FromSelf));
            }
        }
        /// <summary>
        /// Starts as the large logo. The constructors replace it with the small logo or the
        /// profile's avatar, but a group entry without a last message keeps the large one.
        /// </summary>
        private string convFaceUrl = ConstValue.Logo_Big;
        public string ConvFaceUrl
        {
            get
            { return convFaceUrl; }
            set
            {
                if (string.Equals(convFaceUrl, value))
                {
                    return;
                }
                convFaceUrl = value;
                NotifyOfPropertyChange(nameof(ConvFaceUrl));
            }
        }
        private string lastMsgContent;
        public string LastMsgContent
        {
            get
            { return lastMsgContent; }
            set
            {
                if (string.Equals(lastMsgContent, value))
                {
                    return;
                }
                lastMsgContent = value;
                NotifyOfPropertyChange(nameof(LastMsgContent));
            }
        }

        private Message lastMsg;
        public Message LastMsg
        {
            get
            { return lastMsg; }
            set
            {
                // Static object.Equals treats two nulls as equal. Otherwise the Message type's own
                // Equals decides whether the change is reported.
                if (Equals(lastMsg,value))
                {
                    return;
                }
                lastMsg = value;
                NotifyOfPropertyChange(nameof(LastMsg));
            }
        }

        public MessageConvInfo()
        {

        }

        /// <summary>
        /// A conversation known only by its id is assumed to be a group, and every other field
        /// keeps its default.
        /// </summary>
        public MessageConvInfo(string messageConvId)
        {
            ConvId = messageConvId;
            ConvType = TIMConvType.TIM_GROUP;
        }

        /// <summary>
        /// Refreshes only the fields that ConvInfo carries, so avatar, identifier and nickname keep
        /// what the constructor set. FromSelf falls back to false when there is no last message,
        /// whereas the ConvInfo constructor leaves it untouched in that case.
        /// </summary>
        public void UpdateChatConvInfo(ConvInfo s)
        {
            ConvId = s.Conv_Id;
            ConvType = s.Conv_Type;
            ConvUnReadNum = s.Conv_Unread_Num;
            this.FromSelf = s.Conv_Last_Msg != null && s.Conv_Last_Msg.Message_Is_From_Self;
            ConvActiveTime = GetDateTime(s.Conv_Active_Time);
            LastMsgContent = GetLastMsgContent(s.Conv_Last_Msg?.Message_Elem_Array);
            LastMsg = s.Conv_Last_Msg;
        }

        /// <summary>
        /// Builds an entry for a one-to-one chat opened from a contact profile before any message
        /// exists. The identifier doubles as the conversation id, the preview is empty, and the
        /// time is the current clock time in HH:mm rather than a GetDateTime result.
        /// </summary>
        public MessageConvInfo(UserProfileInfoEntity profileEntity)
        {
            ConvType = TIMConvType.TIM_C2C;
            this.FromSelf = true;
            ConvFaceUrl = profileEntity.FaceUrl;
            Identifier = profileEntity.Idenitifer;
            NickName = profileEntity.GetNickName();
            LastMsgContent = "";
            ConvId = profileEntity.Idenitifer;
            this.ConvActiveTime = DateTime.Now.ToString("HH:mm");
        }

        /// <summary>
        /// Only C2C and group conversations get a ConvId here; any other type leaves it null.
        /// </summary>
        public MessageConvInfo(ConvInfo s)
        {
            ConvType = s.Conv_Type;
            ConvUnReadNum = s.Conv_Unread_Num;
            if (s.Conv_Last_Msg != null)
            {
                FromSelf = s.Conv_Last_Msg.Message_Is_From_Self;
            }
            ConvActiveTime = GetDateTime(s.Conv_Active_Time);
            LastMsgContent = GetLastMsgContent(s.Conv_Last_Msg?.Message_Elem_Array);
            if (s.Conv_Type == TIMConvType.TIM_C2C)
            {
                // Both avatars start as the small logo, and both the name and the identifier fall
                // back to the raw conversation id.
                ConvFaceUrl = IdentifierFaceUrl = ConstValue.Logo_Small;
                //头像处理
                Identifier = s.Conv_Id;
                this.NickName = s.Conv_Id;
                ConvId = s.Conv_Id;
            }
            else if (s.Conv_Type == TIMConvType.TIM_GROUP)
            {
                ConvId = s.Conv_Id;
                if (s.Conv_Last_Msg != null)
                {
                    ConvFaceUrl = ConstValue.Logo_Small;
                }
                // Building a group entry that has unread messages reports the last message to the
                // SDK as read, passing it serialized as JSON.
                if (ConvUnReadNum > 0)
                {
                    // 消息置为已读
                    TImSdkService.GetInstance.TIMMsgReportReaded(ConvId, s.Conv_Type, s.Conv_Last_Msg.ToJsonString());
                }   
            }
        }

        /// <summary>
        /// Picks a label by the age of the timestamp. Example: if it is now Wednesday 10:00, a
        /// Wednesday 09:00 stamp gives "09:00" and Tuesday 20:00 gives "昨天". Monday gives that
        /// weekday from DateTimeCore.GetWeek, and anything at or before last Wednesday 10:00 gives
        /// yyyy/MM/dd.
        /// </summary>
        public string GetDateTime(long conv_Active_Time)
        {
            DateTime dateTime = DateTimeCore.GetDateTimeByTimeStamp(conv_Active_Time);
            //获取近一周的日期
            DateTime weekDateTime = DateTime.Now;
            // The comparison is strict, so a stamp exactly seven days old falls through to the
            // full date. A stamp from last Wednesday 11:00 is still inside the window, and because
            // it is neither today nor yesterday it is shown as a weekday.
            if (weekDateTime.AddDays(-7) < dateTime)
            {
                //说明是当天
                if (DateTime.Now.ToShortDateString() == dateTime.ToShortDateString())
                {
                    return dateTime.ToString("HH:mm");
                }
                //说明是昨天
                if (DateTime.Now.AddDays(-1).ToShortDateString() == dateTime.ToShortDateString())
                {
                    return "昨天";
                }
                //近几天
                return DateTimeCore.GetWeek(dateTime.DayOfWeek);
            }
            return dateTime.ToString("yyyy/MM/dd");
        }

        /// <summary>
        /// Previews only the first element and ignores the rest; null or empty input yields an
        /// empty string.
        /// </summary>
        public string GetLastMsgContent(List<Elem> elems)
        {
            if (elems is null || elems.Count == 0)
            {
                return "";
            }
            Elem elem = elems[0];
            if (elem.Elem_Type == TIMElemType.TIM_ELEM_TYPE_TEXT)
            {
                string text = (elem as TextElem).Text_Elem_Content;
                int count = text.Length;
                // Text is cut to its first five characters, so "hello world" becomes "hello",
                // while shorter text is returned whole.
                if (count > 5) { count = 5; }
                //长度设置为5
                return text.Substring(0, count);
            }
            else if (elem.Elem_Type == TIMElemType.TIM_ELEM_TYPE_SOUND)
            {
                return "语音";
            }
            else if (elem.Elem_Type == TIMElemType.TIM_ELEM_TYPE_VIDEO)
            {
               return "视频";
            }
            else if (elem.Elem_Type == TIMElemType.TIM_ELEM_TYPE_IMAGE)
            {
               return  "图片";
            }
            else
            {
               // Every element type not matched above gets this same fixed label.
               return "会诊消息";
            }    
        }
    }
}
