/*
 * Lazily created single TRTCCloudImplement bound to the SDK's shared cloud object: the constructor
 * registers it for SDK events, and onEnterRoom turns on local audio after a successful join, with
 * video only in video-call or live scenes. ExitRoom stops all media, leaves the room and clears
 * the room state, while the instance stays available for reuse.
 */
using System;
using ManageLiteAV;

namespace TIM
{
    public class TRTCCloudExtension: TRTCCloudImplement
    {
        private static TRTCCloudExtension Singleton { get; set; }

        public static TRTCCloudExtension Instance
        {
            get
            {
                 // Double-checked locking: the outer test avoids taking the lock once the instance
                 // exists, and the inner one stops two racing threads from both constructing it.
                 if (Singleton == null)
                 {
                     lock (trtcLock)
                     {
                         if (Singleton == null)
                         {
                             Singleton = new TRTCCloudExtension();
                         }
                     }
                 }
                 return Singleton;
            }
        }

        TRTCCloudExtension()
        {
            mTRTCCloud = ITRTCCloud.getTRTCShareInstance();
            // Registering here, before any EnterRoom call, lets onEnterRoom and the other
            // overrides receive SDK events.
            mTRTCCloud.addCallback(this);
        }

        #region 重写基类
        public override void onEnterRoom(int result)
        {
            Console.WriteLine($"onEnterRoom:---------------------------{result}");

            if (result >= 0)
            {
                StartLocalAudio();
                MuteLocalAudio(false);
				
                if(_trtcAppScene == TRTCAppScene.TRTCAppSceneVideoCall || _trtcAppScene == TRTCAppScene.TRTCAppSceneLIVE)
                {
                    MuteLocalVideo(false);
                }
                else
                {
                    MuteLocalVideo(true);
                }                
            }

            OnEnterRoomCallBackAction?.Invoke(result >= 0 ? true: false);
            // Cleared after one call, so a handler fires for only one room entry; a failed entry
            // (negative result) reports false.
            OnEnterRoomCallBackAction = null;
        }

        public override void ExitRoom()
        {
            StopLocalPreview();
            StopLocalAudio();
            MuteLocalAudio(true);
            MuteLocalVideo(true);
            StopAllRemoteView();
            mTRTCCloud?.exitRoom();
            OnRenderVideoFrameAction = null;
            OnEnterRoomCallBackAction = null;
            OnNetworkQualityCallAction = null;
            OnUserExitAction = null;
            OnEnterRoomCallBackAction = null;
            base.Dispose();
        }
        #endregion  
        #region Lock对象
        static object trtcLock = new object();
        #endregion
    }
}
