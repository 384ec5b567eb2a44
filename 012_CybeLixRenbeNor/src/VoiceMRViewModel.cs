using Albevan.HCNetSDK;
using Autofac;
using Caliburn.Micro;
using NativaMothod;
using RenbeNor.Domain;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 双向视频（对讲）窗口：与转播对讲相同，设备取自打开对讲的视频窗口
    /// </summary>
    public class VoiceMRViewModel : RebroadcastVoiceViewModel
    {
        /// <summary>
        /// 发起对讲的视频窗口
        /// </summary>
        public BaseVideoViewModel videoModel;

        /// <summary>
        /// 窗口关闭（小主机下线、退出房间等被踢出）时的回调，只调用一次
        /// </summary>
        public Action OnKickOutAction { get; set; }

        public VoiceMRViewModel(ILifetimeScope lifetimeScope, IEventAggregator eventAggregator, IHikAccountService hikAccountService, IParamsConfigModule paramsConfigModule, KeyboardHook keyboardHook, IErrorService errorService, IVoiceModule voiceModule, AudioCore.AudioDevice audioDevice, User user, EbsConfig config, TimConfig timConfig)
            : base(lifetimeScope, eventAggregator, hikAccountService, paramsConfigModule, keyboardHook, errorService, voiceModule, audioDevice, user, config, timConfig)
        {
            DisplayName = "双向视频";
        }

        /// <summary>
        /// 初始化对讲设备
        /// </summary>
        public async Task<bool> InitDevice(BaseVideoViewModel videoModel)
        {
            this.videoModel = videoModel;
            return await InitDevice(videoModel.deviceModel);
        }

        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            if (close)
            {
                var kickOutAction = OnKickOutAction;
                OnKickOutAction = null;
                kickOutAction?.Invoke();
            }
            await base.OnDeactivateAsync(close, cancellationToken);
        }
    }
}
