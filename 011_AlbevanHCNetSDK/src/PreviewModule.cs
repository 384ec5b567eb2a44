/*
 * Base for live and playback viewing. A subclass starts an SDK stream with DataCallBack as its
 * data callback; DataCallBack opens a player port on the first type-1 block and feeds every later
 * block into it. The port, play handle, decode callback and sync group are shared fields that
 * subclasses set before streaming and that their ClosePreviewAsync releases. Dispose only resets
 * these fields, so native cleanup must run first. Snapshot and system-time calls depend on an open
 * port, which GetPlayStatus reports.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    public class PreviewModule : IPreviewModule
    {
        /// <summary>
        /// Sync group for multi-screen playback, applied in DataCallBack only when set.
        /// </summary>
        protected int? _sycGroup = null;
        protected readonly IErrorService errorService;
        /// <summary>
        /// Marks that the type-1 block has been handled, so that later type-1 blocks do not reopen
        /// the stream.
        /// </summary>
        protected bool HasGetPort = false;
        protected int _playHandle = -1;
        protected int _rendPort = -1;

        protected PlayCtrlSDK.DECCBFUN _deccbFunCallBack;
        protected Action<HikDoResult> _hikDoResultAction;

        public PreviewModule(IErrorService errorService)
        {
            this.errorService = errorService;

        }

        public virtual async Task<HikDoResult> ClosePreviewAsync()
        {
           return await Task.FromResult(new HikDoResult());
        }

        /// <summary>
        /// Runs on an SDK thread for each stream block; type 1 opens and starts the player and
        /// every other type is pushed into it. Any exception is caught and reported through
        /// _hikDoResultAction, so nothing propagates back into native code.
        /// </summary>
        protected void DataCallBack(int lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr pUser)
        {
            try
            {
                switch (dwDataType)
                {
                    case 1:
                        if(dwBufSize>0)
                        {
                            // A port that is already set together with a block already seen means
                            // the stream is open, so returning here keeps a repeated type-1 block
                            // from reopening it.
                            if (_rendPort>=0 && HasGetPort) return;
                            HasGetPort = true;
                            _playHandle = lRealHandle;
                            // RealPlayModule fetches its port before streaming, so GetPort is only
                            // tried here while _rendPort is still below 0.
                            if (_rendPort < 0 && !PlayCtrlSDK.PlayM4_GetPort(ref _rendPort))
                            {
                                _hikDoResultAction?.Invoke(new HikDoResult(false, "解码失败"));
                                break;
                            }

                            // 设置码流打开模式
                            // 这里如果是回放通道回调设置为1，否则设置为0

                            bool IsRealPlay = this.GetType() == typeof(RealPlayModule);
                            // This is an exact type comparison: only RealPlayModule itself counts
                            // as live, and any other subclass uses mode 1.
                            uint setStreamOpenMode = IsRealPlay ? 0u : 1u;
                          

                            if (!PlayCtrlSDK.PlayM4_SetStreamOpenMode(_rendPort, setStreamOpenMode))
                            {
                                _hikDoResultAction?.Invoke(new HikDoResult(false, "设置码流打开模式失败"));
                                break;
                            }

                            //打开视频解码
                            if (!PlayCtrlSDK.PlayM4_OpenStream(_rendPort, pBuffer, dwBufSize, 4 * 1024 * 1024))
                            {
                                // The open call above passes this block as pBuffer with a 4 * 1024
                                // * 1024 = 4,194,304 byte buffer size; a failure there ends setup
                                // before any display or playback step.
                                _hikDoResultAction?.Invoke(new HikDoResult(false, "打开码流失败"));
                                break;
                            }

                            //设置显示缓冲区个数

                            //实时预览播放：1
                            //回放播放：6
                            uint nDisPlayBufNumber= IsRealPlay ? 1u : 6u;


                            // From here on, failures are reported but do not break, so playback
                            // still starts even if the buffer count or the decode callback could
                            // not be set.
                            if (!PlayCtrlSDK.PlayM4_SetDisplayBuf(_rendPort, nDisPlayBufNumber))
                            {
                                _hikDoResultAction?.Invoke(new HikDoResult(false, "设置显示缓冲区个数失败"));
                            }

                            // 设置解码回调
                            if (_deccbFunCallBack != null)
                            {
                                // This is only set when a subclass supplied a decode callback.
                                if (!PlayCtrlSDK.PlayM4_SetDecCallBack(_rendPort, _deccbFunCallBack))
                                {
                                    _hikDoResultAction?.Invoke(new HikDoResult(false, "设置解码回调失败"));
                                }
                            }

                            // 设置多屏同步
                            if (_sycGroup!=null && _sycGroup <= 3)
                            {
                                // Any value up to 3, negatives included, is passed on, and the
                                // return value is not checked.
                                PlayCtrlSDK.PlayM4_SetSycGroup(_rendPort, _sycGroup.Value);
                            }


                            //开始解码
                            if (!PlayCtrlSDK.PlayM4_Play(_rendPort, IntPtr.Zero))
                            {
                                _hikDoResultAction?.Invoke(new HikDoResult(false, "解码失败"));
                            }
                        }
                        break;
                    // The input call is retried up to 999 times with a 2 ms sleep, which is about
                    // 999 × 2 = 1998 ms of waiting before the block is dropped; the SDK callback
                    // thread is blocked during that time.
                    case 2:
                        if(dwBufSize > 0)
                        {
                              for(int i = 0; i < 999; ++i)
                                    {
                                        if (PlayCtrlSDK.PlayM4_InputData(_rendPort, pBuffer, dwBufSize))
                                        {
                                            break;
                                        }
                                        System.Threading.Thread.Sleep(2);
                                    }
                        }
                        break;
                    // Any other type is fed to the port in the same way as type 2.
                    default:
                        if (dwBufSize > 0)
                        {
                            for (int i = 0; i < 999; ++i)
                            {
                                if (PlayCtrlSDK.PlayM4_InputData(_rendPort, pBuffer, dwBufSize))
                                {
                                    break;
                                }
                                System.Threading.Thread.Sleep(2);
                            }
                        }
                        break;

                }
            }
            catch (Exception)
            {
             _hikDoResultAction?.Invoke(new HikDoResult(false, "解码失败"));
            }
        }

        public virtual void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Resets managed state only; the native port is not freed here, which is why the
        /// subclasses free it in ClosePreviewAsync before calling Dispose.
        /// </summary>
        private void Dispose(bool isDispose)
        {
            if (isDispose)
            {
                _sycGroup = null;
                _deccbFunCallBack = null;
                _hikDoResultAction = null;
                _playHandle = -1;
                _rendPort = -1;
                // Forces a collection and waits for pending finalizers after the delegate fields
                // have been cleared.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        public bool GetPlayStatus()
        {
            // A port of 0 or more counts as playing; Dispose sets it back to -1.
            return _rendPort > -1 ? true : false;
        }

        public async Task<DateTime?> GetSystemTimeAsync()
        {
            if (GetPlayStatus())
            {
                // A result of 0 or below is treated as no time available and yields null.
                int time = await Task.Run(() => { return PlayCtrlSDK.PlayM4_GetSpecialData(_rendPort); }).ConfigureAwait(false);
                if (time > 0)
                {
                    return PlayCtrlSDK.ConverUiTimeToDateTime(time);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public DateTime? GetSystemTime()
        {
            if (GetPlayStatus())
            {
                int time = PlayCtrlSDK.PlayM4_GetSpecialData(_rendPort);
                if (time > 0)
                {
                    return PlayCtrlSDK.ConverUiTimeToDateTime(time);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        public virtual async Task<HikDoResult> StartSaveDataAsync(string sFileName, uint dwTransType = 1)
        {
            return await Task.FromResult(new HikDoResult());
        }

        public virtual async Task<HikDoResult> StopSaveDataAsync()
        {
            return await Task.FromResult(new HikDoResult());
        }

        public virtual async Task<HikDoResult> PlayM4BMPPictureAsync()
        {
            if(!GetPlayStatus())
            {
                return new HikDoResult(false, "请先预览资源");
            }

            return await Task.Run(() =>
            {
                int xSize = 0;
                int ySize = 0;

                if(!PlayCtrlSDK.PlayM4_GetPictureSize(_rendPort, ref xSize, ref ySize))
                {
                    return errorService.GetError();
                }

                // The buffer allows five bytes per pixel, for example 1920 × 1080 × 5 = 10,368,000
                // bytes; only the first temp bytes, as reported by GetBMP, are returned.
                uint bmpBufferSize = (uint)(xSize * ySize * 5);

                byte[] outByteArray = new byte[(int)bmpBufferSize];

                uint temp = 0;

                if(!PlayCtrlSDK.PlayM4_GetBMP(_rendPort, outByteArray, bmpBufferSize, ref temp))
                {
                    return errorService.GetError();
                }

                return new HikDoResult(outByteArray[..(int)temp]);
            });
        }
        public virtual async Task<HikDoResult> PlayM4JPEGPictureAsync()
        {
            if (!GetPlayStatus())
            {
                return new HikDoResult(false, "请先预览资源");
            }

            return await Task.Run(() =>
            {
                int xSize = 0;
                int ySize = 0;

                if (!PlayCtrlSDK.PlayM4_GetPictureSize(_rendPort, ref xSize, ref ySize))
                {
                    return errorService.GetError();
                }

                // The buffer allows 1.5 bytes per pixel, for example 1920 × 1080 × 3 / 2 =
                // 3,110,400 bytes, and the result is trimmed to the length that GetJPEG reports in
                // temp.
                uint jpegBufferMaxSize = (uint)(xSize * ySize * 3 / 2);

                byte[] outByteArray = new byte[(int)jpegBufferMaxSize];

                uint temp = 0;

                if (!PlayCtrlSDK.PlayM4_GetJPEG(_rendPort, outByteArray, jpegBufferMaxSize, ref temp))
                {
                    return errorService.GetError();
                }

                return new HikDoResult(outByteArray[..(int)temp]);
            });
        }

        /// <summary>
        /// Registers the callback with message 0 and no window or user data. The delegate is not
        /// stored here, so the caller has to keep it reachable while the SDK can call it.
        /// </summary>
        public virtual async Task<HikDoResult> SetExceptionCallBack(CHCNetSDK.EXCEPYIONCALLBACK exceptionCallBack)
        {
            bool result=await Task.Run(() =>
            {
                return CHCNetSDK.NET_DVR_SetExceptionCallBack_V30(0, IntPtr.Zero, exceptionCallBack, IntPtr.Zero);
            }).ConfigureAwait(false);
            return new HikDoResult(result);
        }

        public int GetPlayHandler()
        {
            return _playHandle;
        }

        /// <summary>
        /// Reads the device work state through unmanaged memory and returns the signal state of one
        /// channel. channel is 1-based, so channel 1 reads index 0, while 0 or a value past the
        /// array gives "通道有误". The buffer is freed in the finally block on every path.
        /// </summary>
        public virtual async Task<HikDoResult> CheckSignalStaticAsync(int loginId, int channel)
        {
            CHCNetSDK.NET_DVR_WORKSTATE_V30 struWorkState = new CHCNetSDK.NET_DVR_WORKSTATE_V30();
            int dwSize = Marshal.SizeOf(struWorkState);
            IntPtr lpOutBuffer = Marshal.AllocHGlobal(dwSize);
            Marshal.StructureToPtr(struWorkState, lpOutBuffer, true);

            try
            {
                if (CHCNetSDK.NET_DVR_GetDVRWorkState_V30(loginId, lpOutBuffer))
                {
                    struWorkState = (CHCNetSDK.NET_DVR_WORKSTATE_V30)Marshal.PtrToStructure(lpOutBuffer, typeof(CHCNetSDK.NET_DVR_WORKSTATE_V30));

                    // 检查 channel 是否在有效范围内
                    int ch1 = channel - 1;
                    if (ch1 >= 0 && ch1 < struWorkState.struChanStatic.Length)
                    {
                        // The cast to object makes overload resolution pick the HikDoResult
                        // constructor that takes an object.
                        return await Task.FromResult(new HikDoResult((object)struWorkState.struChanStatic[ch1].bySignalStatic));
                    }
                    else
                    {
                        return await Task.FromResult(new HikDoResult(false, "通道有误"));
                    }

                }
                else
                {
                    return await Task.FromResult(errorService.GetError());
                }
            }
            finally
            {
                // 释放内存
                Marshal.FreeHGlobal(lpOutBuffer);
            }
        }

    }
}
