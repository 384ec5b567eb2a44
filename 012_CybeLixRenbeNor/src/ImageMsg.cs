using TIM;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 图片消息
    /// </summary>
    public class ImageMsg : MessageMsg
    {
        private ImageElem con;
        /// <summary>
        /// 图片的消息实体
        /// </summary>
        public ImageElem ImageElem
        {
            get
            {
                return con;
            }
            set
            {
                if (Equals(con, value))
                {
                    return;
                }

                con = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ImageElem)));
            }
        }
        public ImageMsg(ImageElem imageElem, Message message, string selfAvatar, string tarAvatar)
    : base( message, selfAvatar, tarAvatar)
         {
            ImageElem = imageElem;
            // Tags the message as an image so consumers can tell which element it carries.
            ElemType = CybeLix.RenbeNor.ElemType.ElemImage;
         }
    }
}
