/*
 * Shows one meeting participant's tile: an avatar image until video arrives, then raw frames
 * written into a reusable bitmap. Init picks the starting avatar. RenderUserCamera switches
 * CameraImageSource to a WriteableBitmap and fills it on the UI thread, and SetDefaultAvatar
 * switches back to the image at ImagePath. The shared _writeableBitmap field decides which mode is
 * active: while it is set, UpdateAvatar only records the path. Closing the screen drops both the
 * bitmap and the image.
 */
using Caliburn.Micro;
using Infrastructure;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Screen = Caliburn.Micro.Screen;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 会议摄像头显示对象
    /// </summary>
    public class UserCameraViewModel : Screen
    {
        private string userId;
        public string UserId
        {
            get { return userId; }
            set
            {
                if (string.Equals(userId, value, StringComparison.Ordinal))
                    return;
                userId = value;
                NotifyOfPropertyChange();
            }
        }
        private ImageSource _cameraImageSource;
        public ImageSource CameraImageSource
        {
            get { return _cameraImageSource; }
            set
            {
                if (Equals(_cameraImageSource, value))
                    return;
                _cameraImageSource = value;
                NotifyOfPropertyChange();
            }
        }
        private string nickName;
        public string NickName
        {
            get { return nickName; }
            set
            {
                if (string.Equals(nickName, value, StringComparison.Ordinal))
                    return;
                nickName = value;
                NotifyOfPropertyChange();
            }
        }
        private string imagePath;
        public string ImagePath
        {
            get { return imagePath; }
            set
            {
                if (string.Equals(imagePath, value, StringComparison.Ordinal))
                    return;
                imagePath = value;
                NotifyOfPropertyChange();
            }
        }
        private ConsultationStatus _consultationStatus = ConsultationStatus.Connecting;
        public ConsultationStatus ConsultationStatus
        {
            get { return _consultationStatus; }
            set
            {
                if (_consultationStatus == value)
                    return;
                _consultationStatus = value;
                NotifyOfPropertyChange();
            }
        }
        private int _pWidth;
        private int pWidth
        {
            get { return _pWidth; }
            set
            {
                if (_pWidth == value)
                    return;
                _pWidth = value;
                NotifyOfPropertyChange();
            }
        }
        private int _pHeight;
        private int pHeight
        {
            get { return _pHeight; }
            set
            {
                if (_pHeight == value)
                    return;
                _pHeight = value;
                NotifyOfPropertyChange();
            }
        }

        public double RatioValue => double.NaN;//竖向视频性能差异化


        public UserCameraViewModel()
        {
        }

        protected override async Task OnActivateAsync(CancellationToken cancellationToken)
        {
            await base.OnActivateAsync(cancellationToken);
        }
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Only a real close releases the frame bitmap; a deactivation without close leaves the
            // image and bitmap in place.
            if (close)
            {
                //清理摄像头内存
                this.Dispose();
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        /// <summary>
        /// 初始化默认头像等
        /// </summary>
        /// <param name="userId">用户Id</param>
        /// <param name="imagePath">视频为空时 默认头像</param>
        public void Init(string userId, string imagePath)
        {
            UserId = userId;
            // Only absolute http or https addresses are used as given. A relative path, a string
            // that cannot be parsed, or an absolute URI with another scheme such as file all fall
            // back to ConstValue.Logo_Big; for example "avatar.png" fails TryCreate and the tile
            // shows the logo.
            if (Uri.TryCreate(imagePath, UriKind.Absolute, out var uri))
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    CameraImageSource = BitmapFrame.Create(uri);
                    // ImagePath has to match the image shown, because SetDefaultAvatar and
                    // UpdateAvatar rebuild the picture from it later.
                    ImagePath = imagePath; ;
                }
                else //本地uri格式 不处理
                {
                    CameraImageSource = BitmapFrame.Create(new Uri(ConstValue.Logo_Big));
                    ImagePath = ConstValue.Logo_Big;
                }
            }
            else
            {
                CameraImageSource = BitmapFrame.Create(new Uri(ConstValue.Logo_Big));
                ImagePath = ConstValue.Logo_Big;
            }
            ConsoleManager.WriteInfo($"UserCameraViewModel Init: userId:{userId}========imagePath:{imagePath}");
        }

        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                // With the bitmap cleared, the next RenderUserCamera call allocates a new one
                // instead of reusing the old one.
                _writeableBitmap = null;
                CameraImageSource = null;
                GC.SuppressFinalize(this);
                GC.Collect();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Copies the array into newly allocated unmanaged memory. The caller owns the returned
        /// pointer and must release it with Marshal.FreeHGlobal, since nothing here frees it.
        /// </summary>
        public static IntPtr BytesToIntptr(byte[] bytes)
        {
            var size = bytes.Length;
            IntPtr buffer = Marshal.AllocHGlobal(size);
            Marshal.Copy(bytes, 0, buffer, size);
            return buffer;
        }
        private WriteableBitmap _writeableBitmap;
        /// <summary>
        /// 更新说话tip 头像数量 也更新默认图标
        /// </summary>
        /// <param name="imagePath"></param>
        internal void UpdateAvatar(string imagePath)
        {
            // The path is always stored, but the visible image changes only while no video bitmap
            // exists, so an avatar update does not replace live video.
            ImagePath = imagePath;
            if (_writeableBitmap == null)
                CameraImageSource = BitmapFrame.Create(new Uri(ImagePath));
        }

        internal void SetDefaultAvatar()
        {
            // ImagePath must hold an absolute URI here, or the Uri constructor throws. Clearing
            // the bitmap afterwards lets the next frame build a new one and take over the display
            // again.
            CameraImageSource = BitmapFrame.Create(new Uri(ImagePath));
            _writeableBitmap = null;
        }

        internal void InitD3dCamera()
        {

        }
        /// <summary>
        /// 添加摄像头
        /// </summary>
        /// <param name="data"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        internal void RenderUserCamera(Byte[] data, int width, int height)
        {
            try
            {
                // WriteableBitmap belongs to the UI thread, so both the allocation and the pixel
                // copy are run there.
                Execute.OnUIThread(() =>
                {
                    // A new bitmap is made on the first frame or when the frame size changes, and
                    // assigning it to CameraImageSource swaps the avatar for video. At 96 DPI,
                    // Width and Height equal pixel counts, so a 640x480 stream keeps reusing one
                    // bitmap until a frame of a different size arrives.
                    if (_writeableBitmap == null || _writeableBitmap.Width != width || _writeableBitmap.Height != height)
                    {
                        _writeableBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgr32, null);
                        CameraImageSource = _writeableBitmap;
                    }
                    _writeableBitmap.Lock();
                    // Bgr32 uses four bytes per pixel, so the stride is width * 4. For 640x480
                    // that is 2560 bytes per row, and data must hold at least 1,228,800 bytes.
                    _writeableBitmap.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), data, width * 4, 0);
                    _writeableBitmap.Unlock();

                });
            }
            catch (Exception ex)
            {
                ConsoleManager.WriteDebug($"RenderUserCamera:{ex.Message}");
            }

        }
        private bool SizeChange(int width, int height)
        {
            return pWidth != width || pHeight != height;
        }
    }
}
