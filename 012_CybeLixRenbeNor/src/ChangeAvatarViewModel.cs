/*
 * Replaces the user's avatar in two steps: first a local image file is picked, then it is
 * uploaded. SelectAvatarEvent lets the user pick a jpg, png or jpeg file and reveals the upload
 * button. UploadAvatarEvent reads that file on a thread-pool task, encodes it as a base64 data
 * URI, and passes it with the user's mobile number to the user repository. If the repository
 * status matches and the TIM SDK accepts the returned image URL as the face URL, the optional
 * callback gets the URL and an AvatarChangeEventBus and a toast are published on the UI thread.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using RenbeNor.Domain;
using TIM;

namespace CybeLix.RenbeNor
{
    public class ChangeAvatarViewModel : Screen, IHavePathData
    {
        private string avatarPath;

        public string AvatarPath
        {
            get { return avatarPath; }
            set
            {
                if (string.Equals(avatarPath, value, StringComparison.Ordinal))
                {
                    return;
                }

                avatarPath = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AvatarPath)));
            }
        }

        private bool isShowUploadButton;

        public bool IsShowUploadButton
        {
            get { return isShowUploadButton; }
            set
            {
                if (isShowUploadButton == value) return;
                isShowUploadButton = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsShowUploadButton)));
            }
        }

        private string processText;

        public string ProcessText
        {
            get { return processText; }
            set
            {
                if (string.Equals(processText, value, StringComparison.Ordinal))
                {
                    return;
                }

                processText = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ProcessText)));
            }
        }

        /// <summary>
        /// Optional hook, invoked with the new image URL only after both the repository upload and
        /// the TIM profile update succeed.
        /// </summary>
        private Action<String> uploadSuccessCallBack;

        public Action<String> UploadSuccessCallBack
        {
            get { return uploadSuccessCallBack; }
            set
            {
                if (Equals(uploadSuccessCallBack, value)) return;
                uploadSuccessCallBack = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(UploadSuccessCallBack)));
            }
        }

        private readonly IUserRepository userRepository;
        private readonly IEventAggregator eventAggregator;
        private User userInfo;

        public ChangeAvatarViewModel(IUserRepository userRepository, IEventAggregator eventAggregator,User user)
        {
            DisplayName = "关于E-Lab";
            PathData = ResourceHelper.GetMenuPersonCenterGeometry();
            // The upload button stays hidden until a file has been chosen in SelectAvatarEvent.
            IsShowUploadButton = false;
            userInfo = user;
            this.userRepository = userRepository;
            this.eventAggregator = eventAggregator;
        }

        #region [  图标属性  ]

        private System.Windows.Media.Geometry pathData;

        public System.Windows.Media.Geometry PathData
        {
            get { return pathData; }
            set
            {
                if (Equals(pathData, value)) return;
                pathData = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(PathData)));
            }
        }

        #endregion

        public async Task UploadAvatarEvent()
        {
            ProcessText = "头像上传中...";
            // Hiding the button during the upload stops it being started again. It is not shown
            // afterwards, so another upload needs a new file selection.
            IsShowUploadButton = false;
            // The path is copied to a local before Task.Run so the background work uses the file
            // chosen when the upload began.
            var path = AvatarPath;
            var uploadResponse = await Task.Run(() =>
            {
                var base64 = ImageCommon.ConverToBase64(path);
                // Example: C:\pics\Me.PNG gives the extension .png, so the URI starts with
                // data:image/png;base64, followed by the encoded bytes.
                var extension = Path.GetExtension(path).ToLower();
                return userRepository.UploadImageAsync("data:image/" + extension.Replace(".", "") + ";base64," + base64,userInfo.Mobile);
            });
            ProcessText = "";
            // A null response or any other status code ends the method with only the progress text
            // cleared, and no toast is shown.
            if (uploadResponse != null && uploadResponse.StatusCode == "000000")
            {
                var timResult = TImSdkService.GetInstance.TIMProfileModifySelfUserProfileFaceUrl(
                    uploadResponse.Data.ImageUrl);
                // If TIM rejects the face URL, the image is already stored by the repository, but
                // no callback or avatar event is sent, only the failure toast.
                if (timResult.Code == 0)
                {
                    UploadSuccessCallBack?.Invoke(uploadResponse.Data.ImageUrl);
                    var avatarBus = new AvatarChangeEventBus(uploadResponse.Data.ImageUrl);
                    await eventAggregator.PublishOnUIThreadAsync(avatarBus);
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("头像上传成功", "", "", 0));
                }
                else
                {
                    await eventAggregator.PublishOnUIThreadAsync(new ToastMsg("头像上传失败", "", "", 0));
                }
            }
        }

        /// <summary>
        /// Shows a WinForms open-file dialog. Cancel leaves the previous path and button state
        /// untouched. Any other result stores the chosen file name and shows the upload button.
        /// </summary>
        public void SelectAvatarEvent()
        {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Title = "选择图片";
            openFileDialog.Filter = "All Image Files|*.jpg;*.png;*.jpeg|jpg文件|*.jpg|png文件|*.png|jpeg文件|*.jpeg";
            openFileDialog.FileName = string.Empty;
            var result = openFileDialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.Cancel)
            {
                return;
            }

            AvatarPath = openFileDialog.FileName;
            IsShowUploadButton = true;
        }
    }
}
