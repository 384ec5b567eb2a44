/*
 * Wraps an image element as a chat message entry that raises a property-change notification when
 * its image element is replaced, on top of the message and the two avatar strings handed to
 * MessageMsg.
 */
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
        private ImageElem _imageElem;
        /// <summary>
        /// 图片的消息实体
        /// </summary>
        public ImageElem ImageElem
        {
            get
            {
                return _imageElem;
            }
            set
            {
                // Assigning an equal element raises no PropertyChanged event.
                if (Equals(_imageElem, value))
                {
                    return;
                }

                _imageElem = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ImageElem)));
            }
        }
        public ImageMsg(ImageElem imageElem, Message message, string selfAvatar, string tarAvatar)
    : base( message, selfAvatar, tarAvatar)
         {
            ImageElem = imageElem;
            // ElemType is set after the base constructor has run, tagging this entry as an image
            // element.
            ElemType = CybeLix.RenbeNor.ElemType.ElemImage;
         }
    }
}
