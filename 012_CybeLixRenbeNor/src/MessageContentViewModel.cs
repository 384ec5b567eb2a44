/*
 * Backs a chat conversation screen in Caliburn.Micro. It holds the current conversation, the
 * bindable list of rendered messages and the text being typed, and it sends text, image and video
 * messages through TImSdkService as JSON element arrays. History arrives in two steps.
 * OnInitializeAsync asks the SDK for up to 20 messages without using any result.
 * InitHistoryMessageData is later given a message list; it sorts it, reports unread messages and
 * turns each element into a MessageMsg through the ElemTypeEventDic table that the constructor
 * builds. MessageConvInfo must be set, through an InitMessageConvInfo overload, before
 * initialization for the history request to go out. Closing the screen drops the table, the
 * conversation and the message list.
 */
using Autofac;
using Caliburn.Micro;
using RenbeNor.Domain;
using Infrastructure;
using System.IO;
using System.Windows;
using System.Windows.Input;
using TIM;
using Message = TIM.Message;

namespace CybeLix.RenbeNor
{
    public class MessageContentViewModel : Screen
    {
        /// <summary>
        /// Backing field for the input box text; SendTextMessageEvent reads it and resets it to an
        /// empty string only when the send returns code 0.
        /// </summary>
        private string _textMessage;

        public String TextMessage
        {
            get { return _textMessage; }
            set
            {
                // Ordinal comparison skips the change notification when the new text matches the
                // old one character for character.
                if (string.Equals(_textMessage, value, StringComparison.Ordinal))
                    return;
                _textMessage = value;
                NotifyOfPropertyChange(() => TextMessage);
            }
        }
        /// <summary>
        /// Fixed-size title row of 121 pixels; nothing in this class changes it afterwards.
        /// </summary>
        private GridLength _titleHeight = new GridLength(121);
        /// <summary>
        /// Set to true by SendTextMessageEvent when the trimmed input is empty; this class never
        /// sets it back to false.
        /// </summary>
        private bool _popupOpen;

        public bool PopupOpen
        {
            get { return _popupOpen; }
            set
            {
                if (_popupOpen == value)
                    return;
                _popupOpen = value;
                NotifyOfPropertyChange(() => PopupOpen);
            }
        }

        public GridLength TitleHeight
        {
            get { return _titleHeight; }
            set
            {
                if (_titleHeight == value)
                    return;
                _titleHeight = value;
                NotifyOfPropertyChange(() => TitleHeight);
            }
        }
        /// <summary>
        /// The send methods read ConvId and ConvType from this object, and the element builders
        /// read ConvFaceUrl from it, so it must be set before any of them runs.
        /// </summary>
        private MessageConvInfo _messageConvInfo;


        /// <summary>
        /// 当前消息会话信息
        /// </summary>
        public MessageConvInfo MessageConvInfo
        {
            get { return _messageConvInfo; }
            set
            {
                // Notifies only when a different object is assigned; UpdateConvInfo edits the
                // existing instance and does not pass through this setter.
                if (Equals(_messageConvInfo, value))
                    return;
                _messageConvInfo = value;
                NotifyOfPropertyChange(() => MessageConvInfo);
            }
        }

        /// <summary>
        /// Rendered messages in display order. The element builders append to it, and a closing
        /// deactivation clears it and sets it to null.
        /// </summary>
        private BindableCollection<MessageMsg> _messageItems = new BindableCollection<MessageMsg>();


        /// <summary>
        /// 消息历史记录
        /// </summary>
        public BindableCollection<MessageMsg> MessageItems
        {
            get { return _messageItems; }
            set
            {
                if (Equals(_messageItems, value))
                    return;
                _messageItems = value;
                NotifyOfPropertyChange(() => MessageItems);
            }
        }
        /// <summary>
        /// Becomes true after InitHistoryMessageData has built the items, or after the
        /// UserProfileInfoEntity overload of InitMessageConvInfo runs; OnInitializeAsync requests
        /// history only while it is false.
        /// </summary>
        private bool _isLoadHistory;

        public bool IsLoadHistory
        {
            get { return _isLoadHistory; }
            set
            {
                if (_isLoadHistory == value)
                    return;
                _isLoadHistory = value;
                NotifyOfPropertyChange(() => IsLoadHistory);
            }
        }


        /// <summary>
        /// Maps an SDK element type to the method that wraps the element in a message item and
        /// appends it; InitHistoryMessageData skips types that have no entry.
        /// </summary>
        public Dictionary<TIMElemType, Action<Message, TIM.Elem>> ElemTypeEventDic;
        /// <summary>
        /// Only its Avatar is used, and it is passed to every message item alongside the
        /// conversation's face URL.
        /// </summary>
        private User userInfo;
        private readonly ILifetimeScope lifetimeScope;
        private readonly IWindowManager windowManager;
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Used only by SendVideoMsg, which gets a thumbnail from it together with an int duration
        /// that must be positive for the send to go ahead.
        /// </summary>
        private readonly ProCommandCore proCommandCore;

        public MessageContentViewModel(User user, ILifetimeScope lifetimeScope, IWindowManager windowManager,
                IEventAggregator eventAggregator, ProCommandCore proCommandCore)
        {
            userInfo = user;
            this.lifetimeScope = lifetimeScope;
            this.windowManager = windowManager;
            this.eventAggregator = eventAggregator;
            this.proCommandCore = proCommandCore;

            // Each call to Dictionary.Add throws on a duplicate key, so this may run only once per
            // instance.
            InitCreateElemEvent();
        }

        /// <summary>
        /// 初始化创建元素缓存
        /// </summary>
        private void InitCreateElemEvent()
        {
            if (ElemTypeEventDic == null)
            {
                ElemTypeEventDic = new Dictionary<TIMElemType, Action<Message, TIM.Elem>>();
            }
            ElemTypeEventDic.Add(TIMElemType.TIM_ELEM_TYPE_TEXT, CreateTextElem);
            ElemTypeEventDic.Add(TIMElemType.TIM_ELEM_TYPE_SOUND, CreateSoundElem);
            ElemTypeEventDic.Add(TIMElemType.TIM_ELEM_TYPE_IMAGE, CreateImageElem);
            ElemTypeEventDic.Add(TIMElemType.TIM_ELEM_TYPE_VIDEO, CreateVideoElem);

        }

        protected override async Task OnInitializeAsync(CancellationToken cancellationToken)
        {
            ConsoleManager.WriteInfo("Obvodex 消息 MessageContentViewModel");
            // Skips the request once history is marked as loaded, for example after
            // InitMessageConvInfo has been called with a profile entity.
            if (!IsLoadHistory)
            {
                // Async void and not awaited, so initialization continues at once; the SDK call
                // here hands no message list back to this class.
                GetHistoryMessageList();
            }

            await base.OnInitializeAsync(cancellationToken);
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            ConsoleManager.WriteInfo("Obvodex 消息 OnActivate");
            await base.OnActivateAsync(cancellationToken);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            ConsoleManager.WriteInfo($"Obvodex 消息 OnDeactivate====close:{close}");
            // Only a real close drops state; a plain deactivation keeps the conversation and the
            // messages, so they are shown again on reactivation.
            if (close)
            {
                ElemTypeEventDic = null;
                this.MessageConvInfo = null;
                MessageItems.Clear();
                MessageItems = null;
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }

        /// <summary>
        /// Does nothing while MessageConvInfo is null. Otherwise it runs the 20-message request on
        /// a thread-pool thread and discards the return value.
        /// </summary>
        private async void GetHistoryMessageList()
        {
            ConsoleManager.WriteInfo("Obvodex 消息 获取会话历史消息");
            if (MessageConvInfo!=null)
            {
                MsgGetMsgListParam msgGetMsgListParam = new MsgGetMsgListParam
                {
                    Msg_Getmsglist_Param_Count = 20,
                    Msg_Getmsglist_Param_Is_Remble = true,
                    Msg_Getmsglist_Param_Is_Forward = false
                };
                await Task.Run(() =>
                {
                    TImSdkService.GetInstance.TIMMsgGetMsgList(MessageConvInfo.ConvId, MessageConvInfo.ConvType, msgGetMsgListParam);
                }).ConfigureAwait(false);

            }
        }

        public async Task SendTextMessageEvent()
        {
            // Strips trailing CR and LF characters, so "hi\r\n" becomes "hi", while "\r\n" alone
            // becomes empty and opens the popup; a null TextMessage is also treated as empty.
            string chatItemsContent = TextMessage?.TrimEnd("\n\r".ToCharArray());
            if (string.IsNullOrEmpty(chatItemsContent))
            {
                PopupOpen = true;
                return;
            }
            // The SDK takes a JSON object whose Data array lists the elements; a text message
            // carries a single element with a type and a content field.
            var jsonData = new { Data = new object[] { new {  type = TIMElemType.TIM_ELEM_TYPE_TEXT, content = chatItemsContent } } };
            // There is no ConfigureAwait(false) here, so the continuation resumes on the captured
            // context and resets the bound TextMessage there.
            var doResult = await Task.Run(() => TImSdkService.GetInstance.TIMMsgSendNewMsg(MessageConvInfo.ConvId, MessageConvInfo.ConvType, jsonData.ToJsonString(), DateTimeCore.GetTimeStamp()  ));

            // On a non-zero code the text is kept in the box, so the user can send it again.
            if (doResult.Code == 0)
            {
                TextMessage = "";
            }
        }

        /// <summary>
        /// Marks history as loaded, so a later OnInitializeAsync sends no history request for this
        /// conversation.
        /// </summary>
        internal void InitMessageConvInfo(UserProfileInfoEntity profileEntity)
        {
            MessageConvInfo = new MessageConvInfo( profileEntity);
            if (!IsLoadHistory)
            {
                IsLoadHistory = true;
            }
        }

        /// <summary>
        /// Leaves IsLoadHistory unchanged, so initialization still requests history when it is
        /// false.
        /// </summary>
        internal void InitMessageConvInfo(TIM.ConvInfo convInfo)
        {
            MessageConvInfo = new MessageConvInfo(convInfo); 
        }

        /// <summary>
        /// Edits the current MessageConvInfo in place, so it must already be set. Items built
        /// earlier keep the face URL string they were given when they were created.
        /// </summary>
        internal void UpdateConvInfo(UserProfileInfoEntity friendProfile)
        {
            ConsoleManager.WriteDebug("UpdateConvInfo:"+friendProfile.ToJsonString());
            MessageConvInfo.ConvFaceUrl = friendProfile.FaceUrl;
            MessageConvInfo.NickName = friendProfile.GetNickName();
        }

        /// <summary>
        /// Sorts ascending by server time, so server times 300, 100 and 200 are appended as 100,
        /// 200, 300. Items are only appended, never merged, so passing the same list twice
        /// duplicates them.
        /// </summary>
        internal void InitHistoryMessageData(List<Message> messInfos)
        {
            foreach (var info in messInfos.OrderBy(t => t.Message_Server_Time))
            {
                if (!info.Message_Is_Read)
                {
                    // Reports each unread message on its own, serialized whole as JSON, before its
                    // elements are rendered.
                    TImSdkService.GetInstance.TIMMsgReportReaded(info.Message_Conv_Id, info.Message_Conv_Type, info.ToJsonString());
                }
                foreach (var elem in info.Message_Elem_Array)
                {
                    // A message with several handled elements produces one item for each of them.
                    if (ElemTypeEventDic.ContainsKey(elem.Elem_Type))
                    {
                        ElemTypeEventDic[elem.Elem_Type]?.Invoke(info,elem);
                    }
                }
            }
            IsLoadHistory = true;
        }

        /// <summary>
        /// All four builders share one shape: the element is cast with as, then wrapped with its
        /// message, the user avatar and the conversation face URL, and then appended.
        /// </summary>
        private void CreateVideoElem(Message msg, TIM.Elem elem)
        {
            MessageItems.Add((new VideoMsg(elem as VideoElem, msg, userInfo.Avatar, MessageConvInfo.ConvFaceUrl)));
        }

        private void CreateImageElem(Message msg, TIM.Elem elem)
        {
            MessageItems.Add((new ImageMsg(elem as ImageElem, msg, userInfo.Avatar, MessageConvInfo.ConvFaceUrl)));
        }

        private void CreateSoundElem(Message msg, TIM.Elem elem)
        {
            MessageItems.Add(new SoundMsg(elem as SoundElem, msg, userInfo.Avatar, MessageConvInfo.ConvFaceUrl));
        }

        private void CreateTextElem(Message msg, TIM.Elem elem)
        {
            MessageItems.Add(new TextMsg(elem as TextElem, msg, userInfo.Avatar, MessageConvInfo.ConvFaceUrl));
        }

        public async void MessageConetentKeUpEvent(KeyEventArgs obj)
        {
            // Enter without Shift sends the message; Shift+Enter does nothing here.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) != ModifierKeys.Shift && obj.Key == Key.Enter)
            {
                await SendTextMessageEvent();
            }
        }
        #region 图片功能
        public void OpenFileDialogEvent()
        {
            // The filter offers .jpg, .png and .jpeg; FileName is started empty.
            var dialog = new System.Windows.Forms.OpenFileDialog
            {
                Title = "选择图片文件",
                Filter = "Image|*.jpg;*.png;*.jpeg|jpg文件|*.jpg|png文件|*.png|jpeg文件|*.jpeg",
                FileName = string.Empty,
                RestoreDirectory = true
            };
            var result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }
            var path = dialog.FileName;
            // Lower-casing makes "Photo.PNG" yield ".png" and pass the check; any other extension
            // is dropped without a message.
            string fileExt = Path.GetExtension(path).ToLower(); //扩展名  
            if (fileExt == ".jpg" || fileExt == ".bmp" || fileExt == ".jpeg" || fileExt == ".png")
            {
                SendImageMsg(path);
            }
        }

        /// <summary>
        /// Sends the local file path as the image element rather than the file contents. A missing
        /// file or a non-zero result code publishes a toast instead.
        /// </summary>
        public async void SendImageMsg(string path)
        {
            if (File.Exists(path))
            {
                var jsonData = new { Data = new object[] { new {  type = TIMElemType.TIM_ELEM_TYPE_IMAGE, path = path } } } ;
                var doResult =await  Task.Run(() => TImSdkService.GetInstance.TIMMsgSendNewMsg(MessageConvInfo.ConvId, MessageConvInfo.ConvType, jsonData.ToJsonString(), DateTimeCore.GetTimeStamp()  )).ConfigureAwait(false);
                if (doResult.Code != 0)
                {
                    // After ConfigureAwait(false) the code may be on a pool thread, so the toast
                    // is marshalled to the UI thread through the aggregator.
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("发送失败"));
                }
            }
            else
            {
                await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("文件地址不存在"));
            }
        }

        public async  void SendVideoMsg(string path)
        {
            // If the file is missing or no conversation is set, the method returns with no toast.
            if (File.Exists(path) && MessageConvInfo!=null)
            {
                string fileExt = Path.GetExtension(path).ToLower(); //扩展名  
                var pathArr = path.Split('\\');
                // Only the last extension is replaced, so a file named a.b.mp4 gets the
                // thumbnail a.b.jpeg beside it, and any existing file of that name is the target for
                // the thumbnail.
                var imageName = Path.GetFileNameWithoutExtension(pathArr.LastOrDefault()) + ".jpeg";
                pathArr[pathArr.Length - 1] = imageName;
                // For example, C:\v\clip.mp4 gives the thumbnail path C:\v\clip.jpeg.
                var imagePath = string.Join("\\", pathArr);
                // Writes the thumbnail to imagePath; the returned value becomes video_second, and
                // a value of 0 or below leads to the generic failure toast.
                int duration = await proCommandCore.GetPicFromVideo(path, imagePath);
                if (duration > 0)
                {
                    var bmpLarge = ImageCommon.GetImageByPath(imagePath);
                    // Snapshot size, width and height come from the image loaded back from the
                    // thumbnail file just written.
                    int bmpLargeSize = (int)bmpLarge.StreamSource.Length;
                    int bmpDWidth = (int)bmpLarge.Width;
                    int bmpDHeight = (int)bmpLarge.Height;
                    int fileSize = (int)GetFileLength(path);
                    var jsonData = new
                    {
                        Data = new object[] {
               new
                {
                    type = TIMElemType.TIM_ELEM_TYPE_VIDEO,
                    video_type =  fileExt.Replace(".", ""),
                    video_size = fileSize,
                    video_second = duration,
                    video_path= path , 
                    snapshot_type="1",
                    snapshot_size= bmpLargeSize,
                    snapshot_width=bmpDWidth,
                    snapshot_height=bmpDHeight,
                    snapshot_path=imagePath
                }
            }
                    };
                    var doResult = await Task.Run(() => TImSdkService.GetInstance.TIMMsgSendNewMsg(MessageConvInfo.ConvId, MessageConvInfo.ConvType, jsonData.ToJsonString(), DateTimeCore.GetTimeStamp() )).ConfigureAwait(false);
                    if (doResult.Code != 0)
                    {
                        await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("发送失败," + doResult.Message));
                    }
                }
                else
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("发送失败"));
                }
            }
        }
        /// <summary>
        /// The catch covers only the read of Length, so an exception thrown while opening the file
        /// still reaches the caller.
        /// </summary>
        protected long GetFileLength(string fileUrl)
        {
            long lengthOffFile = 0;
            using (FileStream fileStream = new(fileUrl, FileMode.Open, FileAccess.Read))
            {
                try
                {
                    lengthOffFile = fileStream.Length;
                }
                catch
                {
                    lengthOffFile = 0;
                }
            }
            return lengthOffFile;
        }

        #endregion
        #region 富文本事件
        public async void ShowImageEvent(ImageMsg messageMsg)
        {
            // Builds the gallery from every image item in display order. Each entry uses the local
            // original path when it is set, and the original URL otherwise.
            string[] images = MessageItems.OfType<ImageMsg>().Select(t => string.IsNullOrEmpty(t.ImageElem.Image_Elem_Orig_Path) ? t.ImageElem.Image_Elem_Orig_Url: t.ImageElem.Image_Elem_Orig_Path).ToArray();
            var messageMsgImage = string.IsNullOrEmpty(messageMsg.ImageElem.Image_Elem_Orig_Path) ? messageMsg.ImageElem.Image_Elem_Orig_Url : messageMsg.ImageElem.Image_Elem_Orig_Path;
            // The viewer gets a one-based position. Clicking the third image gives index 2 and
            // passes 3; a missing entry gives -1 and passes 0. With duplicate paths, the first
            // match wins.
            int index = Array.IndexOf(images, messageMsgImage);
            // A fresh viewer is resolved from the Autofac scope for each click and shown modally.
            var vm = lifetimeScope.Resolve<ImageMarkWinViewModel>();
            vm.SetImageViewParams("图片查看", false, images, index + 1);
            await windowManager.ShowDialogAsync(vm);
        }
        public async void PlayVideoEvent(VideoMsg videoMsg)
        {
            if (!string.IsNullOrEmpty(videoMsg.VideoElem.Video_Elem_Video_Path) && File.Exists(videoMsg.VideoElem.Video_Elem_Video_Path))
            {
                //调用系统软件播放
                await Task.Run(() =>
                {
                    // Shell execution hands the file to whichever application is associated with
                    // its extension.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                    {
                        FileName =  videoMsg.VideoElem.Video_Elem_Video_Path??"",
                        UseShellExecute = true
                    });
                }).ConfigureAwait(false);
            }
        }

        public async void PlaySoundEvent(SoundMsg soundMsg)
        {
            // The existence check uses VoicePath combined with the stored path, but PalySound
            // receives the stored path unchanged; Path.Combine returns the second part as is when
            // it is rooted.
            if (File.Exists(Path.Combine(ConfigPath.VoicePath, soundMsg.SoundElem.Sound_Elem_File_Path)))
            {
                await Task.Run(() =>
                {
                    TIM.NAudioService.GetInstance.PalySound(soundMsg.SoundElem.Sound_Elem_File_Path);
                }).ConfigureAwait(false);
            }
        }

        #endregion
    }
}
