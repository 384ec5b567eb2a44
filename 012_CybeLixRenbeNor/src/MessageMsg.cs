/*
 * Models one chat message for display. The base class records the message id, whether the current
 * user sent it, the avatar for that sender, the element kind and whether its file is available
 * locally. Text messages only wrap their element. Sound and video messages look for a local copy
 * under a configured folder, and when none exists they start a background SDK download into that
 * path. Completion is not detected here: an outer layer must call DownloadComplated, which marks
 * the message ready and points the element at the local file. Paths come from GetElemPath, which
 * rejects file ids that resolve outside the base folder.
 */
using Caliburn.Micro;
using System.Threading.Tasks;
using TIM;
using Message = TIM.Message;

namespace CybeLix.RenbeNor
{
    public class MessageMsg : PropertyChangedBase
    {
        private string faceUrl;
        public string FaceUrl
        {
            get { return faceUrl; }
            set
            {
                if (string.Equals(faceUrl, value))
                {
                    return;
                }
                faceUrl = value;
                NotifyOfPropertyChange(nameof(FaceUrl));
            }
        }
        private bool fromSelf;
        //表示消息是否是自己发出的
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

        private long message_Unique_Id;
        public long Message_Unique_Id
        {
            get
            { return message_Unique_Id; }
            set
            {
                if (message_Unique_Id == value)
                {
                    return;
                }
                message_Unique_Id = value;
                NotifyOfPropertyChange(nameof(Message_Unique_Id));
            }
        }

        /// <summary>
        /// Set to true for sent sound messages and for local files found on disk. It stays false
        /// while a download is pending or when the path is rejected.
        /// </summary>
        private bool isDownComplate;
        /// <summary>
        /// 文件是否下载完成
        /// </summary>
        public bool IsDownComplate
        {
            get { return isDownComplate; }
            set
            {
                if (isDownComplate == value)
                {
                    return;
                }
                isDownComplate = value;
                NotifyOfPropertyChange(nameof(IsDownComplate));
            }
        }

        private ElemType  elemType;
        public ElemType  ElemType
        {
            get { return elemType; }
            set
            {
                if (elemType == value)
                {
                    return;
                }
                elemType = value;
                NotifyOfPropertyChange(nameof(ElemType));
            }
        }

        public MessageMsg()
        {

        }
        /// <summary>
        /// The avatar follows the sender: selfAvatar for the user's own messages and tarAvatar for
        /// the other party.
        /// </summary>
        public MessageMsg(Message msg,string selfAvatar,string tarAvatar)
        {
            Message_Unique_Id = msg.Message_Unique_Id;
            FromSelf = msg.Message_Is_From_Self;
            if(msg.Message_Is_From_Self)
            {
                FaceUrl = selfAvatar;
            }
            else
            {
                FaceUrl = tarAvatar;
            }
        }

        /// <summary>
        /// Because the method is async void, the caller continues at once and cannot await the
        /// download. The SDK call runs on a thread-pool thread instead of the calling thread.
        /// </summary>
        public async virtual void DownloadElem(string convId, long messgaeUniqueId, int downloadFlag, 
            TIMDownloadType iMDownloadType, string fileId, int businessId, string elemUrl, string filePath)
        {
            await Task.Run(() => {
                DownloadElemParam iMDownloadParam =
                    new DownloadElemParam(downloadFlag,
                    iMDownloadType, fileId, businessId,
                    elemUrl);
                TImSdkService.GetInstance.TIMMsgDownloadElemToPath(
                    convId,
                    messgaeUniqueId,
                    iMDownloadParam, filePath);
            }).ConfigureAwait(false); ;
        }

        // 下载片段完成后，上层调用
        public virtual void DownloadComplated()
        {

        }
    }

    public class SoundMsg : MessageMsg
    {
        private SoundElem soundElem;
        public SoundElem SoundElem
        {
            get { return soundElem; }
            set
            {
                if (Equals ( soundElem,value))
                {
                    return;
                }
                soundElem = value;
                NotifyOfPropertyChange(nameof(SoundElem));
            }
        }


        /// <summary>
        /// A sound message sent by the user is treated as already available and is never checked on
        /// disk or downloaded, so its file path is not filled in here.
        /// </summary>
        public SoundMsg(SoundElem soundElem,Message message,string selfAvatar, string tarAvatar):base(message, selfAvatar, tarAvatar)
        {
            this.SoundElem = soundElem;
            ElemType = ElemType.ElemSound;
            if (this.FromSelf)
            {
                IsDownComplate = true;
                return;
            }
            
            string soundPath = GetElemPath(ConfigPath.VoicePath, this.SoundElem.Sound_Elem_File_Id);
            // A rejected file id leaves the message unavailable and starts no download.
            if (soundPath == null)
            {
                IsDownComplate = false;
                return;
            }
            // When the file already exists, its path is attached to the element so it can be used
            // without a download.
            if (System.IO.File.Exists(soundPath))
            {
                IsDownComplate = true;
                SoundElem.Sound_Elem_File_Path = soundPath;
            }
            else
            {
                // The download targets the same path that was checked, so a later
                // DownloadComplated resolves to that file.
                IsDownComplate = false;
                DownloadElem(message.Message_Conv_Id, message.Message_Unique_Id, this.SoundElem.Sound_Elem_Download_Flag,
                    TIMDownloadType.TIM_FILE, this.SoundElem.Sound_Elem_File_Id, this.SoundElem.Sound_Elem_Business_Id,
               this.SoundElem.Sound_Elem_Url, soundPath);
            }
        }

        /// <summary>
        /// Marks the message ready first, even when the path is rejected and no file path gets set.
        /// </summary>
        public override void DownloadComplated()
        {
            IsDownComplate = true;
            string soundPath = GetElemPath(ConfigPath.VoicePath, this.SoundElem.Sound_Elem_File_Id);
            if (soundPath != null)
            {
                SoundElem.Sound_Elem_File_Path = soundPath;
            }
        }

        /// <summary>
        /// Returns the combined path only if its full form lies inside baseDir. Example: baseDir
        /// "Voice" and fileId "abc" give "Voice\abc", which is still relative. A fileId of "..\abc"
        /// resolves beside the folder and yields null. An absolute fileId also yields null, because
        /// Path.Combine then returns that fileId itself.
        /// </summary>
        private static string GetElemPath(string baseDir, string fileId)
        {
            string path = System.IO.Path.Combine(baseDir, fileId);
            // An empty base directory is treated as the current directory.
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            // Appending the separator makes a sibling folder such as "VoiceOld" fail the prefix
            // test.
            string prefix = System.IO.Path.EndsInDirectorySeparator(root) ? root : root + System.IO.Path.DirectorySeparatorChar;
            // The comparison ignores case, so "voice\abc" and "Voice\abc" count as inside the same
            // folder.
            return System.IO.Path.GetFullPath(path).StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase) ? path : null;
        }
    }

    /// <summary>
    /// Plain text needs no file, so IsDownComplate keeps its default of false.
    /// </summary>
    public class TextMsg : MessageMsg
    {
        
        private TextElem textElem;
        public TextElem  TextElem
        {
            get { return textElem; }
            set
            {
                if (Equals(textElem, value))
                {
                    return;
                }
                textElem = value;
                NotifyOfPropertyChange(nameof(TextElem));
            }
        }

        public TextMsg(TextElem textElem, Message message,string selfAvatar,string tarAvatar) : base(message, selfAvatar, tarAvatar)
        {
            this.TextElem = textElem;
            ElemType = ElemType.ElemText;
        }
    }

    public class VideoMsg : MessageMsg
    {
        private VideoElem videoElem;
        public VideoElem VideoElem
        {
            get { return videoElem; }
            set
            {
                if (Equals(videoElem, value))
                {
                    return;
                }
                videoElem = value;
                NotifyOfPropertyChange(nameof(VideoElem));
            }
        }
        /// <summary>
        /// Videos are looked up and downloaded under the general file folder, with the video id as
        /// the file name.
        /// </summary>
        public VideoMsg(VideoElem videoElem, Message message, string selfAvatar, string tarAvatar) : base(message, selfAvatar, tarAvatar)
        {
            this.VideoElem = videoElem;
            ElemType = ElemType.ElemVideo;
            // Unlike the sound constructor, this does not return. For the user's own videos the
            // disk check below still runs, and it can reset the flag to false and start a
            // download.
            if (this.FromSelf)
            {
                IsDownComplate = true;
            }
            string videoPath = GetElemPath(ConfigPath.FilePath, this.VideoElem.Video_Elem_Video_Id);
            if (videoPath == null)
            {
                IsDownComplate = false;
                return;
            }
            if (System.IO.File.Exists(videoPath))
            {
                IsDownComplate = true;
                VideoElem.Video_Elem_Video_Path = videoPath;
            }
            else
            {
                IsDownComplate = false;
                DownloadElem(message.Message_Conv_Id, message.Message_Unique_Id,
                    this.VideoElem.Video_Elem_Video_Download_Flag, TIMDownloadType.TIM_VIDEO, this.VideoElem.Video_Elem_Video_Id,
                    this.VideoElem.Video_Elem_Business_Id, this.VideoElem.Video_Elem_Video_Url,
                    videoPath);
            }
        }

        /// <summary>
        /// As with sound, the flag is set first, and the video path is attached only when
        /// GetElemPath accepts the id.
        /// </summary>
        public override void DownloadComplated()
        {
            IsDownComplate = true;
            string videoPath = GetElemPath(ConfigPath.FilePath, this.VideoElem.Video_Elem_Video_Id);
            if (videoPath != null)
            {
                VideoElem.Video_Elem_Video_Path = videoPath;
            }
        }

        private static string GetElemPath(string baseDir, string fileId)
        {
            string path = System.IO.Path.Combine(baseDir, fileId);
            string root = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            string prefix = System.IO.Path.EndsInDirectorySeparator(root) ? root : root + System.IO.Path.DirectorySeparatorChar;
            return System.IO.Path.GetFullPath(path).StartsWith(prefix, System.StringComparison.OrdinalIgnoreCase) ? path : null;
        }
    }
}
