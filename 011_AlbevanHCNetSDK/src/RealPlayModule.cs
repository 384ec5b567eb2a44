/*
 * Live preview. StartRealPlayV40 fetches a player port and then starts the SDK real-play stream
 * with the inherited DataCallBack, which opens and plays that port when the first type-1 block
 * arrives. ClosePreviewAsync stops the stream, tears the port down and resets the fields.
 * Recording uses the real-play handle and needs an open port.
 */
using System;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    public class RealPlayModule:PreviewModule,IRealPlayModule
    {
        /// <summary>
        /// Kept in a field so the delegate stays reachable while the SDK holds it for callbacks.
        /// </summary>
        private CHCNetSDK.REALDATACALLBACK _readPlayDataCallBack;

        public RealPlayModule(IErrorService errorService):base(errorService)
        {
        }

       

        /// <summary>
        /// Returns the play handle on success; on failure the port is freed and Dispose resets all
        /// fields.
        /// </summary>
        public async Task<HikDoResult> StartRealPlayV40(int loginId, int channel,PlayCtrlSDK.DECCBFUN deccBFUN, StreamType streamType = StreamType.MainStream, LinkMode linkMode = LinkMode.TCP)
        {
            HikDoResult doResult=await Task.Run(() =>
            {
                _readPlayDataCallBack = new CHCNetSDK.REALDATACALLBACK(DataCallBack);
                var prevInfo = CreatePreviewInfo(channel, streamType, linkMode);
                //设置解码回调
                _deccbFunCallBack = deccBFUN;
                // Decoder callback and port must be set before streaming starts, because the header
                // packet may arrive at once; DataCallBack then opens the stream on this port.
                PlayCtrlSDK.PlayM4_GetPort(ref _rendPort);
                _playHandle = CHCNetSDK.NET_DVR_RealPlay_V40(loginId, ref prevInfo, _readPlayDataCallBack,IntPtr.Zero);
                // A negative handle means the real-play call failed.
                if (_playHandle < 0)
                {
                    // The error is taken before FreePort runs, so it describes the real-play
                    // failure.
                    var error = errorService.GetError();
                    PlayCtrlSDK.PlayM4_FreePort(_rendPort);
                    return error;
                }

                return new HikDoResult(_playHandle);
            }).ConfigureAwait(false);
            if(!doResult.Success)
            {
                Dispose();
            }
            return doResult;
        }

       

        private CHCNetSDK.NET_DVR_PREVIEWINFO CreatePreviewInfo(int channel, StreamType streamType, LinkMode linkMode)
        {
            // No window is passed; display is left to the player port that DataCallBack sets up.
            return new CHCNetSDK.NET_DVR_PREVIEWINFO
            {
                hPlayWnd = IntPtr.Zero,
                lChannel = channel,
                dwStreamType = (uint)streamType,

                //连接方式：0- TCP方式，1- UDP方式，2- 多播方式，3- RTP方式，4-RTP/RTSP，5-RSTP/HTTP 
                dwLinkMode = (uint)linkMode,

                bBlocked = true, //0- 非阻塞取流，1- 阻塞取流
                dwDisplayBufNum = 6, //播放库显示缓冲区最大帧数
                byPreviewMode = 0 //预览模式，0-正常预览，1-延迟预览
            };
        }

        /// <summary>
        /// Every step runs even if an earlier one failed, and each failure overwrites hikDoResult,
        /// so the last failure is what is returned. Dispose runs after the task whatever the
        /// result.
        /// </summary>
        public override async Task<HikDoResult> ClosePreviewAsync()
        {
          HikDoResult doResult=await Task.Run(() =>
           {
              var hikDoResult = new HikDoResult();

              if(_playHandle >= 0)
              { 
                 if(!CHCNetSDK.NET_DVR_StopRealPlay(_playHandle))
                 {//停止预览
                     hikDoResult= errorService.GetError();//返回错误信息
                 }

              }
             

              if(_rendPort >= 0)
              {
                   if (!PlayCtrlSDK.PlayM4_Stop(_rendPort))
                   {//停止解码
                       hikDoResult= errorService.GetError();//返回错误信息
                   }

                   if (!PlayCtrlSDK.PlayM4_CloseStream(_rendPort))
                   {//关闭码流
                       hikDoResult= errorService.GetError();//返回错误信息
                   }

                   // Both buffers are reset before the port is freed, and their return values are
                   // ignored.
                   PlayCtrlSDK.PlayM4_ResetBuffer(_rendPort, 3);
                   PlayCtrlSDK.PlayM4_ResetBuffer(_rendPort, 4);

                   if (!PlayCtrlSDK.PlayM4_FreePort(_rendPort))
                   {//释放播放端口
                       hikDoResult= errorService.GetError();//返回错误信息
                   }

              }
             

              return hikDoResult;
           }).ConfigureAwait(false);
            Dispose();
            return doResult;
        }

        

        /// <summary>
        /// Drops the callback delegate before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            _readPlayDataCallBack = null;
            base.Dispose();
        }

        /// <summary>
        /// Records the live stream of _playHandle to sFileName; dwTransType is passed to the SDK
        /// and defaults to 1.
        /// </summary>
        public async override Task<HikDoResult> StartSaveDataAsync(string sFileName,uint dwTransType=1)
        {
            if (GetPlayStatus())
            {
                return await Task.Run(() =>
                {
                    var doResult= CHCNetSDK.NET_DVR_SaveRealData_V30(_playHandle, dwTransType, sFileName);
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
        /// Stops recording on the same handle; like the start call, it returns the message when no
        /// port is open.
        /// </summary>
        public async override Task<HikDoResult> StopSaveDataAsync()
        {
            if (GetPlayStatus())
            {
                return await Task.Run(() =>
                {
                    var doResult=CHCNetSDK.NET_DVR_StopSaveRealData(_playHandle);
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
    }
}
