/*
 * Time-range playback from a device. PlayBackByTimeV40 opens the playback, fetches a port,
 * attaches the inherited DataCallBack and sends the control call. DataCallBack then opens the port
 * in stream mode 1 with six display buffers. The speed, frame-step and pause methods act on that
 * port and need GetPlayStatus to be true, returning "请先预览资源" otherwise. PlayBackByTimeV50 only
 * adds a sync group for DataCallBack to apply. ClosePreviewAsync leaves the sync group, stops
 * playback, then stops, closes and frees the port before resetting the fields.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    public class RemoteBackPlayModule:PreviewModule,IRemoteBackPlayModule
    {
        /// <summary>
        /// Stored so the delegate stays reachable while the SDK can call it.
        /// </summary>
        protected CHCNetSDK.PLAYDATACALLBACK _playDataCallBack;

        public RemoteBackPlayModule(IErrorService errorService):base(errorService)
        {
        }

        /// <summary>
        /// Every step runs even after a failure, and the error from the last failing step is what
        /// is returned. Dispose runs afterwards either way.
        /// </summary>
        public async override Task<HikDoResult> ClosePreviewAsync()
        {
            HikDoResult doResult=await Task.Run(() =>
            {
                var hikDoResult = new HikDoResult();
                if (_sycGroup != null)
                {
                    // -1 is sent whenever a group was set, and it is sent before the port is
                    // stopped.
                    PlayCtrlSDK.PlayM4_SetSycGroup(_rendPort, -1);
                }

                if(_playHandle >= 0)
                {
                    if (!CHCNetSDK.NET_DVR_StopPlayBack(_playHandle))
                    {
                        hikDoResult= errorService.GetError();
                    }//停止回放预览
                }

                if(_rendPort>=0)
                {
                    // This buffer reset, and the ones below, ignore their return values.
                    PlayCtrlSDK.PlayM4_ResetBuffer(_rendPort, 1);
                    if (!PlayCtrlSDK.PlayM4_Stop(_rendPort))
                    {//停止解码
                        hikDoResult= errorService.GetError();
                    
                    }

                    if (!PlayCtrlSDK.PlayM4_CloseStream(_rendPort))
                    {//关闭码流
                        hikDoResult= errorService.GetError();
                    }
                    PlayCtrlSDK.PlayM4_ResetBuffer(_rendPort, 3);
                    PlayCtrlSDK.PlayM4_ResetBuffer(_rendPort, 4);

                    if (!PlayCtrlSDK.PlayM4_FreePort(_rendPort))
                    {//释放播放端口
                        hikDoResult= errorService.GetError();
                    }
                }
                

                return hikDoResult;
            }).ConfigureAwait(false);
            Dispose();
            return doResult;
        }

        /// <summary>
        /// Slow, fast, normal, frame step and pause all have the same shape: check the port, run
        /// the player call on a task, then wrap either success or the error service's error.
        /// </summary>
        public async Task<HikDoResult> SlowPlayAsync()
        {
            if (GetPlayStatus())
            {
              return await Task.Run(() =>
              {
                  bool doResult= PlayCtrlSDK.PlayM4_Slow(_rendPort);
                  if(doResult)
                  {
                      return new HikDoResult(doResult);
                  }
                  else
                  {
                      return errorService.GetError();
                  }
              }).ConfigureAwait(false);
            }
            else
            {
                return await Task.FromResult(new HikDoResult(false, "请先预览资源"));
            }
        }

        public async Task<HikDoResult> FastPlayAsync()
        {
            if (GetPlayStatus())
            {
                return await Task.Run(() =>
                {
                    bool doResult = PlayCtrlSDK.PlayM4_Fast(_rendPort);
                    if (doResult)
                    {
                        return new HikDoResult(doResult);
                    }
                    else
                    {
                        return errorService.GetError();
                    }
                }).ConfigureAwait(false);
            }
            else
            {
                return await Task.FromResult(new HikDoResult(false, "请先预览资源"));
            }
        }

        public async Task<HikDoResult> NormalPlayAsync()
        {
            if (GetPlayStatus())
            {
                return await Task.Run(() =>
                {
                    // This method returns to normal playback by calling Play again on the open
                    // port.
                    bool doResult = PlayCtrlSDK.PlayM4_Play(this._rendPort,IntPtr.Zero);
                    if (doResult)
                    {
                        return new HikDoResult(doResult);
                    }
                    else
                    {
                        return errorService.GetError();
                    }
                }).ConfigureAwait(false);
            }
            else
            {
                return await Task.FromResult(new HikDoResult(false, "请先预览资源"));
            }
        }

        public async Task<HikDoResult> OneByOneAsync()
        {
            if (GetPlayStatus())
            {
                return await Task.Run(() =>
                {
                    bool doResult = PlayCtrlSDK.PlayM4_OneByOne(_rendPort);
                    if (doResult)
                    {
                        return new HikDoResult(doResult);
                    }
                    else
                    {
                        return errorService.GetError();
                    }
                }).ConfigureAwait(false);
            }
            else
            {
                return await Task.FromResult(new HikDoResult(false, "请先预览资源"));
            }
        }

        public async Task<HikDoResult> OneByOneBackAsync()
        {
            if (GetPlayStatus())
            {
                return await Task.Run(() =>
                {
                    bool doResult = PlayCtrlSDK.PlayM4_OneByOneBack(_rendPort);
                    if (doResult)
                    {
                        return new HikDoResult(doResult);
                    }
                    else
                    {
                        return errorService.GetError();
                    }
                }).ConfigureAwait(false);
            }
            else
            {
                return await Task.FromResult(new HikDoResult(false, "请先预览资源"));
            }
        }

        public async Task<HikDoResult> PauseAsync(bool nPause)
        {
            if (GetPlayStatus())
            {
                return await Task.Run(() =>
                {
                    // Convert.ToUInt16 turns true into 1 and false into 0 for the SDK call.
                    bool doResult = PlayCtrlSDK.PlayM4_Pause(_rendPort, Convert.ToUInt16(nPause));
                    if (doResult)
                    {
                        return new HikDoResult(doResult);
                    }
                    else
                    {
                        return errorService.GetError();
                    }
                }).ConfigureAwait(false);
            }
            else
            {
                return await Task.FromResult(new HikDoResult(false, "请先预览资源"));
            }
        }

        /// <summary>
        /// The steps must run in this order: the playback handle has to exist before the data
        /// callback can be attached, and the callback is attached before playback is started with
        /// the control call. Any failure makes the method call Dispose, which resets the handle,
        /// the port and the sync group.
        /// </summary>
        public async Task<HikDoResult> PlayBackByTimeV40(int loginId, int channel,DateTime dateTimeStart,DateTime dateTimeEnd,PlayCtrlSDK.DECCBFUN deccBFUN)
        {
            // Created on the calling thread before the task runs, then kept in the field for the
            // SDK.
            _playDataCallBack = new CHCNetSDK.PLAYDATACALLBACK(DataCallBack);
            CHCNetSDK.NET_DVR_VOD_PARA struVodPara = CreateVodPara(channel, dateTimeStart, dateTimeEnd); 
            HikDoResult doResult= await Task.Run(() =>
            {
                _playHandle = CHCNetSDK.NET_DVR_PlayBackByTime_V40(loginId, ref struVodPara);
                if (_playHandle < 0)
                {
                    return errorService.GetError();
                }

                // 设置解码回调
                _deccbFunCallBack = deccBFUN;

                // The return value is not checked; if _rendPort is still below 0, DataCallBack
                // tries GetPort again when the first type-1 block arrives.
                PlayCtrlSDK.PlayM4_GetPort(ref _rendPort);

                uint dwOutValueSize = 0;

                if (!CHCNetSDK.NET_DVR_SetPlayDataCallBack_V40(_playHandle, _playDataCallBack, IntPtr.Zero))
                {
                    return errorService.GetError();
                }

                //开始播放
                uint dwCtrlType= 1;

                // No input or output buffer is passed; dwOutValueSize receives the output length.
                if (!CHCNetSDK.NET_DVR_PlayBackControl_V40(_playHandle, dwCtrlType, IntPtr.Zero, 0, IntPtr.Zero, ref dwOutValueSize))
                {
                    return errorService.GetError();
                }

                return new HikDoResult(_playHandle);
            }).ConfigureAwait(false);
            if(!doResult.Success)
            {
                Dispose();
            }
            return doResult;
        }

        /// <summary>
        /// Sets _sycGroup before delegating, so DataCallBack sees it when it opens the port; only
        /// values up to 3 are applied there, and a null group leaves sync off.
        /// </summary>
        public async Task<HikDoResult> PlayBackByTimeV50(int loginId, int channel, DateTime dateTimeStart, DateTime dateTimeEnd, PlayCtrlSDK.DECCBFUN deccBFUN,int? sycGroup=null)
        {
            _sycGroup = sycGroup;
            var remoteBackPlayResult=await PlayBackByTimeV40(loginId,channel,dateTimeStart,dateTimeEnd,deccBFUN);
            return remoteBackPlayResult;
        }

        /// <summary>
        /// Builds the playback request from dwSize (taken from Marshal.SizeOf), the channel, no
        /// window, and start and end times copied field by field. Milliseconds are therefore
        /// dropped, so 10:15:30.750 becomes 10:15:30, and DateTime.Kind is not considered.
        /// </summary>
        private CHCNetSDK.NET_DVR_VOD_PARA CreateVodPara(int channel,DateTime dateTimeStart,DateTime dateTimeEnd)
        {
            CHCNetSDK.NET_DVR_VOD_PARA struVodPara  = new CHCNetSDK.NET_DVR_VOD_PARA();
            struVodPara.dwSize = (uint)Marshal.SizeOf(struVodPara);          
            struVodPara.struIDInfo.dwChannel = (uint)channel;  
            struVodPara.hWnd = IntPtr.Zero;

            //回放时起始时间
            struVodPara.struBeginTime.dwYear = (UInt32)dateTimeStart.Year;
            struVodPara.struBeginTime.dwMonth = (UInt32)dateTimeStart.Month;
            struVodPara.struBeginTime.dwDay = (UInt32)dateTimeStart.Day;
            struVodPara.struBeginTime.dwHour = (UInt32)dateTimeStart.Hour;
            struVodPara.struBeginTime.dwMinute = (UInt32)dateTimeStart.Minute;
            struVodPara.struBeginTime.dwSecond = (UInt32)dateTimeStart.Second;
            //回放时结束时间
            struVodPara.struEndTime.dwYear = (UInt32)dateTimeEnd.Year;
            struVodPara.struEndTime.dwMonth = (UInt32)dateTimeEnd.Month;
            struVodPara.struEndTime.dwDay = (UInt32)dateTimeEnd.Day;
            struVodPara.struEndTime.dwHour = (UInt32)dateTimeEnd.Hour;
            struVodPara.struEndTime.dwMinute = (UInt32)dateTimeEnd.Minute;
            struVodPara.struEndTime.dwSecond = (UInt32)dateTimeEnd.Second;
            //码流类型：0-主码流，1-子码流，2-三码流，3-虚拟码流，以此类推
            struVodPara.byStreamType = 0;
            return struVodPara;
        }

        

        /// <summary>
        /// Saves the playing segment to sFileName; dwTransType is part of the override signature
        /// but is not used here.
        /// </summary>
        public override async Task<HikDoResult> StartSaveDataAsync(string sFileName,uint dwTransType=1)
        {
            if (GetPlayStatus())
            {
                return await Task.Run(() =>
                {
                    bool doResult= CHCNetSDK.NET_DVR_PlayBackSaveData(_playHandle, sFileName);
                    if (doResult)
                    {
                        return new HikDoResult(doResult);
                    }
                    else
                    {
                        return errorService.GetError();
                    }
                }).ConfigureAwait(false);
            }
            else
            {
                return await Task.FromResult(new HikDoResult(false, "请先预览资源"));
            }
          
        }

        /// <summary>
        /// Stops saving on the same playback handle.
        /// </summary>
        public async override Task<HikDoResult> StopSaveDataAsync()
        {
            if (GetPlayStatus())
            {
                return await Task.Run(() =>
                {
                    bool doResult= CHCNetSDK.NET_DVR_StopPlayBackSave(_playHandle);
                    if (doResult)
                    {
                        return new HikDoResult(doResult);
                    }
                    else {
                        return errorService.GetError();
                    }
                }).ConfigureAwait(false);
            }
            else
            {
                return await Task.FromResult(new HikDoResult(false, "请先预览资源"));
            }
        }

        /// <summary>
        /// Drops the playback callback before the base cleanup; ClosePreviewAsync calls this after
        /// the port has been released.
        /// </summary>
        public override void Dispose()
        {
            _playDataCallBack = null;
            base.Dispose();
        }
    }
}
