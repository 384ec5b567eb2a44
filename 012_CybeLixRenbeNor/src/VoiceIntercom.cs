/*
 * Manages a single voice intercom session tied to one video view model. OpenVoice first tears down
 * any session already open and logs in to the target device through the account service. It then
 * resolves a fresh intercom module from the Autofac scope and opens it with the login handle. Only
 * on success does it record the view model and mark that view model's OpenVoice menu as checked.
 * CloseVoice undoes these steps to end the session.
 */
using Autofac;
using System;
using System.Threading.Tasks;
using Albevan.HCNetSDK;

namespace CybeLix.RenbeNor
{
    public class VoiceIntercom
    {
        private readonly ILifetimeScope lifetimeScope;
        private readonly IHikAccountService hikAccountService;

        public VoiceIntercom(ILifetimeScope lifetimeScope, IHikAccountService hikAccountService)
        {
            this.lifetimeScope=lifetimeScope;
            this.hikAccountService=hikAccountService;
        }

        public VoiceIntercomMdoule voiceIntercomMdoule { get; set; }

        public BaseVideoViewModel VideoModel { get; set; }

        internal async Task<HikDoResult> OpenVoice(BaseVideoViewModel videoViewModel)
        {
            if (VideoModel!=null)
            {
                VideoModel.RemoveCheckMenu(MenuButtonType.OpenVoice);
            }

            if (voiceIntercomMdoule!=null)
            {
                // The previous module is closed and disposed before the new login, so only one
                // intercom is held at a time.
                await voiceIntercomMdoule.CloseVoice();
                voiceIntercomMdoule.Dispose();
                voiceIntercomMdoule=null;
            }


            var loginResult = await hikAccountService.TryLoginAsync(videoViewModel.deviceModel.IPAddress, videoViewModel.deviceModel.Port, videoViewModel.deviceModel.UserName, videoViewModel.deviceModel.Password);
            if (!loginResult.Success)
            {
                return loginResult;

            }


            voiceIntercomMdoule= lifetimeScope.Resolve<VoiceIntercomMdoule>();
            // Data is unboxed to int, so the login result must carry a boxed int handle or the
            // cast throws.
            var result = await voiceIntercomMdoule.OpenVoice((int)(object)loginResult.Data, 1);

            if (result.Success)
            {
                videoViewModel.AddCheckMenu(MenuButtonType.OpenVoice);
                VideoModel=videoViewModel;
            }

            return result;
        }

        internal async Task<HikDoResult> CloseVoice()
        {
            // When nothing is open, this newly constructed result is returned unchanged.
            HikDoResult result= new HikDoResult();
            if (VideoModel!=null)
            {
                VideoModel.RemoveCheckMenu(MenuButtonType.OpenVoice);
                VideoModel=null;
            }

            if (voiceIntercomMdoule!=null)
            {
                result = await voiceIntercomMdoule.CloseVoice();
                voiceIntercomMdoule.Dispose();
                voiceIntercomMdoule=null;

            }
            return result;
        }
    }
}
