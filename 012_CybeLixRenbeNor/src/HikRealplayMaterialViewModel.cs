/*
 * Shows live video from a device in Device through the HCNetSDK-based services, exposing it as the
 * bindable AvFrameSource. StartPlayAsync logs in with the device credentials and starts real play
 * on the main stream over TCP, with OnAvFrameCallBack receiving each decoded frame. Each YV12
 * buffer is mapped onto the planes of _av_frame, converted to RGB24 and copied into a
 * WriteableBitmap. StopPlayAsync runs DisposeAsync, which closes the preview, logs out and
 * releases the decode state. The BeginAnimation override forwards to the attached
 * HikRealplayMaterialView.
 */
using RenbeNor.Domain;
using System;
using System.Text;
using System.Threading.Tasks;
using System.Threading;

using Albevan.HCNetSDK;
using static Albevan.HCNetSDK.PlayCtrlSDK;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using FFmpeg.AutoGen.Abstractions;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Albevan.FFMPEG;
using Serilog;
using System.ComponentModel;

namespace CybeLix.RenbeNor
{
    public class HikRealplayMaterialViewModel : BaseMaterialViewModel
    {

        private readonly IHikAccountService _hikAccountService;
        private readonly IRealPlayModule _realPlayModule;



        /// <summary>
        /// The converter, _av_frame and its pinned handle are created on the first decoded frame,
        /// sized from that frame, and released in DisposeAsync.
        /// </summary>
        private AVPixelFormatConverter _av_PixelFormat_Converter;
        private AVFrame _av_frame;
        private GCHandle _av_frame_handle;

        /// <summary>
        /// Kept in a field so the delegate passed to StartRealPlayV40 stays referenced while frames
        /// arrive; DisposeAsync clears it only after closing the preview.
        /// </summary>
        private DECCBFUN _avFrameCallBack;
        private WriteableBitmap _nvrWriteableBitmap;

        public HikRealplayMaterialViewModel(IHikAccountService hikAccountService, IRealPlayModule realPlayModule)
        {
            _hikAccountService = hikAccountService;
            _realPlayModule = realPlayModule;
        }




        private void UpdateRealplaySource(ImageSource source)
        {
            Execute.OnUIThread(() => AvFrameSource = source);
        }
        /// <summary>
        /// -1 marks no session: DisposeAsync logs out only when _loginId is 0 or more.
        /// </summary>
        int _loginId = -1;
        int _playHandle = -1;


        /// <summary>
        /// The preview is closed and the session logged out before the converter and pinned frame
        /// are released, because OnAvFrameCallBack reads both.
        /// </summary>
        private async Task DisposeAsync()
        {
            ErrorMessage = string.Empty;
            if (_playHandle >= 0 || _realPlayModule.GetPlayStatus()) await _realPlayModule.ClosePreviewAsync();
            Serilog.Log.Debug($"{Device.IPAddress} 正在关闭预览", ConsoleColor.Red);
            if (_loginId >= 0) await _hikAccountService.TryLoginOutAsync(_loginId);
            Serilog.Log.Debug($"{Device.IPAddress} 正在退出预览", ConsoleColor.Red);
            _avFrameCallBack = null;
            Serilog.Log.Debug($"{Device.DeviceName}关闭回调", ConsoleColor.Red);
            _av_PixelFormat_Converter?.Dispose();
            _av_PixelFormat_Converter = null;
            Serilog.Log.Debug($"{Device.DeviceName}关闭解码", ConsoleColor.Red);
            if (_av_frame_handle.IsAllocated)
                _av_frame_handle.Free();
            _nvrWriteableBitmap = null;
            AvFrameSource = null;
            _realPlayModule.Dispose();
            Serilog.Log.Debug($"{Device.DeviceName}已释放", ConsoleColor.Red);

        }
        public async Task StartPlayAsync()
        {
            try
            {
                ErrorMessage = string.Empty;
                IsBusy = true;
                // A failed login copies result.Message into ErrorMessage and returns before
                // playback starts; any exception sets the fixed failure text instead.
                var result = await _hikAccountService.TryLoginAsync(Device.IPAddress, Device.Port, Device.UserName, Device.Password);
                if (!result.Success)
                {
                    ErrorMessage = result.Message;
                    return;
                }
                _loginId = (int)result.Data;
                _avFrameCallBack = OnAvFrameCallBack;
                await _realPlayModule.StartRealPlayV40(_loginId, Device.Channel, _avFrameCallBack, StreamType.MainStream, LinkMode.TCP);
                IsBusy = false;
            }
            catch (Exception)
            {

                ErrorMessage = "播放失败";
            }
        }

        public async Task StopPlayAsync()
        {
            await DisposeAsync();
        }

        public bool GetPlayStatus() => _realPlayModule.GetPlayStatus();


        public override void BeginAnimation(bool flag)
        {
            var view = this.GetView() as HikRealplayMaterialView;
            // A true flag restarts the animation even mid-play; otherwise BeginAnimation is used,
            // which does nothing while an earlier one runs. If no HikRealplayMaterialView is
            // attached, nothing plays.
            if (flag)
            {
                if (view is not null)
                {
                    view.BeginNewAnimation(AnimationType);
                    return;
                }
            }
            view?.BeginAnimation(AnimationType);
        }


        public unsafe void OnAvFrameCallBack(int nPort, IntPtr pBuf, int nSize, ref FRAME_INFO pFrameInfo, int nReserved1, int nReserved2)
        {
            var sourceSize = new AVPixelSize(pFrameInfo.nWidth, pFrameInfo.nHeight);
            // Runs once, on the first frame: the converter maps YUV420P to RGB24 at the same size,
            // so a 1920x1080 source yields a 1920x1080 RGB image.
            if (_av_PixelFormat_Converter is null)
            {
                _av_PixelFormat_Converter = new AVPixelFormatConverter(sourceSize, AVPixelFormat.AV_PIX_FMT_YUV420P, sourceSize, AVPixelFormat.AV_PIX_FMT_RGB24);


                _av_frame = new AVFrame { data = new(), width = sourceSize.Width, height = sourceSize.Height, linesize = new() };
                _av_frame_handle = GCHandle.Alloc(_av_frame, GCHandleType.Pinned);
            }
            if (_nvrWriteableBitmap is null)
            {
                // A WriteableBitmap belongs to the thread that creates it, so it is built on the
                // UI thread.
                Execute.OnUIThread(() =>
                {
                    _nvrWriteableBitmap = new WriteableBitmap(sourceSize.Width, sourceSize.Height, 96, 96,
                        PixelFormats.Rgb24, null);
                    AvFrameSource = _nvrWriteableBitmap;
                });
            }

            var outputFrame = ConvertAvFramePixelData(pBuf, nSize, sourceSize);
            // Lock and Unlock bracket the write to BackBuffer; the dirty rectangle covering the
            // whole frame makes WPF redraw it.
            _nvrWriteableBitmap.Dispatcher.Invoke(new Action(() =>
            {
                _nvrWriteableBitmap.Lock();
                NativeMethods.RtlMoveMemory(_nvrWriteableBitmap.BackBuffer, (IntPtr)outputFrame.data[0], outputFrame.linesize[0] * sourceSize.Height);
                
                _nvrWriteableBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, sourceSize.Width, sourceSize.Height));
                _nvrWriteableBitmap.Unlock();
            }));

        }

        private unsafe AVFrame ConvertAvFramePixelData(IntPtr yv12Data, int nSize, AVPixelSize pixelSize)
        {
            // w is the luma byte count, and each chroma plane is a quarter of it. For 1920x1080, w
            // is 2,073,600, and the chroma planes start at 2,073,600 and 2,592,000 with 518,400
            // bytes each.
            int w = pixelSize.Width * pixelSize.Height;

            //Y亮度
            var data = new Span<byte>(yv12Data.ToPointer(), nSize);

            var spanY = data.Slice(0, w);
            fixed (byte* dataY = &spanY.GetPinnableReference())
            {
                _av_frame.linesize[0] = pixelSize.Width;
                _av_frame.data[0] = dataY;
            }

            // In YV12, V follows luma and U comes last, while YUV420P expects U in slot 1 and V in
            // slot 2. So this plane goes to slot 2, the next to slot 1, and chroma rows are half
            // the width.
            var spanU = data.Slice(w, w / 4);
            fixed (byte* dataU = &spanU.GetPinnableReference())
            {
                _av_frame.linesize[2] = pixelSize.Width / 2;
                _av_frame.data[2] = dataU;
            }

            var spanV = data.Slice(w * 5 / 4, w / 4);
            fixed (byte* dataV = &spanV.GetPinnableReference())
            {
                _av_frame.linesize[1] = pixelSize.Width / 2;
                _av_frame.data[1] = dataV;
            }


            return _av_PixelFormat_Converter.Convert(_av_frame);

        }
        public DeviceModel Device
        {
            get => device;
            set
            {
                if (Equals(device, value)) return;
                device = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Device)));
            }
        }

        private DeviceModel device;

        private ImageSource avFrameSource;
        /// <summary>
        /// 可绑定渲染源，
        /// </summary>
        public ImageSource AvFrameSource
        {
            get => avFrameSource;
            set
            {
                if (Equals(avFrameSource, value)) return;
                avFrameSource = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AvFrameSource)));
            }
        }


        private string errorMessage;
        /// <summary>
        /// 错误信息，可绑定ToolTip；
        /// </summary>
        public string ErrorMessage
        {
            get => errorMessage;
            set
            {
                if (string.Equals(errorMessage, value, StringComparison.Ordinal)) return;
                errorMessage = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ErrorMessage)));
            }
        }
        private bool isBusy;

        public bool IsBusy
        {
            get => isBusy;
            set
            {
                if (isBusy == value) return;
                isBusy = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsBusy)));
            }
        }

    }
}
