/*
 * Shows a live preview from the camera channel described by Material. StartPreviewAsync logs in
 * through IHikAccountService, resolves an IRealPlayModule from the Autofac scope and starts real
 * play with OnHikAvFrameCallBack as the decode callback. Each YV12 frame is converted to BGRA by
 * an AVPixelFormatConverter and copied into a WriteableBitmap exposed as AvFrameSource. The
 * converter, the pinned frame handle and the bitmap are built on the first frame and kept until
 * ClosePreviewAsync. Starting again without closing would keep the old frame size and replace
 * _realPlayModule without disposing it.
 */
using Autofac;
using AutoMapper;
using Caliburn.Micro;
using RenbeNor.Domain;
using FFmpeg.AutoGen.Abstractions;
using NativaMothod;
using Serilog;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Albevan.FFMPEG;
using Albevan.HCNetSDK;
using static Albevan.HCNetSDK.PlayCtrlSDK;
using Albevan.Privacy.WPF;

namespace CybeLix.RenbeNor
{
    public class NewNvrMaterialViewModel : Screen
    {
        private IRealPlayModule _realPlayModule;
        WriteableBitmap _nvrWriteableBitmap;
        private IHikAccountService _hikAccountService;
        private readonly ILifetimeScope _lifetimeScope;
        /// <summary>
        /// The decode callback delegate is held in a field so it stays reachable while the play
        /// module can invoke it. StartPreviewAsync sets it, and a start failure or
        /// ClosePreviewAsync clears it.
        /// </summary>
        private DECCBFUN DeccbFunCallBack;
        private int LoginId;
        private int PlayHandle = -1;
        /// <summary>
        /// Null means no frame has arrived since construction or the last ClosePreviewAsync.
        /// OnHikAvFrameCallBack uses this as the cue to build the converter and the bitmap.
        /// </summary>
        private AVPixelFormatConverter _vfc;
        AVFrame _avframe;
        GCHandle _av_frame_handle;
        private ETouchDeviceModel material;
        private ImageSource? avFrameSource;
        private bool isSelected;

        public ETouchDeviceModel Material
        {
            get => material;
            set
            {
                if (Equals(material, value))
                {
                    return;
                }

                material = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Material)));
            }
        }


        public ImageSource? AvFrameSource
        {
            get => avFrameSource;
            set
            {
                if (Equals(avFrameSource, value))
                {
                    return;
                }

                avFrameSource = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(AvFrameSource)));
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsSelected)));
            }
        }

        public NewNvrMaterialViewModel(IHikAccountService hikAccountService, ILifetimeScope lifetimeScope)
        {
            this._hikAccountService = hikAccountService;
            this._lifetimeScope = lifetimeScope;
        }


        public async Task StartPreviewAsync()
        {
            Log.Debug($"登录中,IP:{Material.IPAddress},Port:{Material.Port},UserName:{Material.UserName},Channel:{Material.Channel}");
            // On login failure the method returns before any module, callback or subscription is
            // set up.
            var loginResult = await _hikAccountService.TryLoginAsync(Material.IPAddress, Material.Port, Material.UserName, Material.Password);
            Log.Debug($"登录结果,Result:{loginResult.Success},LoginId:{loginResult.Data}");
            if (loginResult.Success) LoginId = (int)loginResult.Data;
            else return;
            _realPlayModule = _lifetimeScope.Resolve<IRealPlayModule>();

            DeccbFunCallBack = OnHikAvFrameCallBack;
            HikExceptionCallbackDispatcher.Subscribe(PlayControllExceptionCallBack);
            var subscription = await _realPlayModule.SetExceptionCallBack(HikExceptionCallbackDispatcher.Callback);
            Serilog.Log.Information($"HikRealPlayControl SetExceptionCallBack result:{subscription.Success}");
            Log.Debug($"执行预览操作,LoginId:{LoginId},Channel:{Material.Channel}");
            var startResult = await _realPlayModule.StartRealPlayV40(LoginId, Material.Channel, DeccbFunCallBack);
            if (startResult.Success)
            {
                PlayHandle = (int)startResult.Data;
            }
            else
            {
                // On failure the callback and the exception subscription are released, but
                // _realPlayModule and LoginId stay set until ClosePreviewAsync runs.
                DeccbFunCallBack = null;
                HikExceptionCallbackDispatcher.Unsubscribe(PlayControllExceptionCallBack);
            }
        }


        /// <summary>
        /// Stops and disposes the module, resets both ids to -1 and drops the callbacks. It then
        /// disposes the converter, so the next frame rebuilds it, and clears the bitmap so bound
        /// views lose the image.
        /// </summary>
        public async Task ClosePreviewAsync()
        {
            if (_realPlayModule != null)
            {
                var result = await _realPlayModule.ClosePreviewAsync();
                Log.Debug($"关闭资源,Result:{result.Success}");
                _realPlayModule.Dispose();
                _realPlayModule = null;
            }
            LoginId = -1;
            PlayHandle = -1;
            Log.Debug("销毁回调");
            DeccbFunCallBack = null;
            HikExceptionCallbackDispatcher.Unsubscribe(PlayControllExceptionCallBack);
            if (_vfc != null)
            {
                _vfc.Dispose();
                _vfc = null;
                Log.Debug("销毁像素转换器");
            }
            Log.Debug("清空WriteableBitmap");
            if (_nvrWriteableBitmap != null)
            {
                _nvrWriteableBitmap = null;
            }
            AvFrameSource = null;
            Log.Debug("清空 av_frame_handle");
            if (_av_frame_handle.IsAllocated) _av_frame_handle.Free();
            Log.Debug("清空状态");
            GC.Collect();
            GC.SuppressFinalize(this);
        }



        private void PlayControllExceptionCallBack(uint dwType, int lUserID, int lHandle, IntPtr pUser)
        {
            Log.Debug($"HikBasePlayControl PlayControllExceptionCallBack lUserID:{lUserID},lHandle:{lHandle}");
        }

        /// <summary>
        /// On the first frame since construction or close, the callback builds the converter and
        /// the bitmap from that frame's size. It then renders every frame, including the first.
        /// </summary>
        public void OnHikAvFrameCallBack(int nPort, IntPtr pBuf, int nSize,
ref FRAME_INFO pFrameInfo, int nReserved1, int nReserved2)
        {
            int width = pFrameInfo.nWidth;
            int height = pFrameInfo.nHeight;
            if (_vfc == null)
            {
                CreatePixelConverter(width, height);
                CreateWriteableBitmap(width, height);
            }
            RenderFrame(width, height, pBuf, nSize);
        }

        private void CreatePixelConverter(int width, int height)
        {
            Log.Information("创建像素转换器");
            var fps = new AVPixelSize(width, height);
            _vfc = new AVPixelFormatConverter(fps, AVPixelFormat.AV_PIX_FMT_YUV420P,
                    fps, AVPixelFormat.AV_PIX_FMT_BGRA);
            _avframe = new AVFrame { data = new(), width = width, height = height, linesize = new(), };
            _av_frame_handle = GCHandle.Alloc(_avframe, GCHandleType.Pinned);
        }

        private void CreateWriteableBitmap(int width, int height)
        {
            Log.Information("初始化WriteableBitmap");
            // Creation is marshalled to the UI thread because WPF bitmaps belong to the thread
            // that creates them. The null check stops a second bitmap from being made.
            Execute.OnUIThread(() =>
            {
                if (_nvrWriteableBitmap == null)
                {
                    _nvrWriteableBitmap = new WriteableBitmap(
                        width, height,
                        96, 96,
                        PixelFormats.Bgr32,
                        null);
                    AvFrameSource = _nvrWriteableBitmap;
                }
            });
        }

        /// <summary>
        /// Treats the buffer as YV12: a full-size Y plane, then V, then U, each chroma plane a
        /// quarter of Y. For 640x480, size is 307200, V spans bytes 307200 to 383999 and U spans
        /// 384000 to 460799. An nSize below 460800 makes the slices throw.
        /// </summary>
        private unsafe void RenderFrame(int width, int height, IntPtr yv12Data, int nSize)
        {
            int size = width * height;
            var data_span = new Span<byte>(yv12Data.ToPointer(), nSize);
            _avframe.linesize[0] = width;
            _avframe.linesize[1] = width / 2;
            _avframe.linesize[2] = width / 2;
            fixed (byte* Y = data_span[..size])
            {
                _avframe.data[0] = Y;
            }
            // YV12 stores V before U, but YUV420P expects U in data[1] and V in data[2], so the
            // planes are swapped here.
            fixed (byte* V = data_span.Slice(size, size / 4))
            {
                _avframe.data[2] = V;
            }
            fixed (byte* U = data_span.Slice(size * 5 / 4, size / 4))
            {
                _avframe.data[1] = U;
            }
            AVFrame outputFrame = _vfc.Convert(_avframe);
            Execute.OnUIThread(() =>
            {
                if (_nvrWriteableBitmap != null)
                {
                    _nvrWriteableBitmap.Lock();
                    // Copies linesize[0] * height bytes, so the converted row stride must match
                    // the back buffer stride of width * 4, for example 2560 bytes for width 640.
                    NativeMethods.RtlMoveMemory(_nvrWriteableBitmap.BackBuffer, (IntPtr)outputFrame.data[0],
                        outputFrame.linesize[0] * height);
                    _nvrWriteableBitmap.AddDirtyRect(new System.Windows.Int32Rect(0, 0, width, height));
                    _nvrWriteableBitmap.Unlock();
                }
            });
        }

    }
}
