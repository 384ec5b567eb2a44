/*
 * Sends pan-tilt-zoom commands for a preview handle through the SDK and turns the boolean result
 * into a HikDoResult, taking the failure details from the error service. The async variants run
 * the same blocking call on a thread-pool task.
 */
using System;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK
{
    public class PTZControlModule:IPTZControlModule
    {
        private readonly IErrorService errorService;

        public PTZControlModule(IErrorService errorService)
        {
            this.errorService = errorService;
        }

        /// <summary>
        /// lRealHandle is the handle of a running preview; dwStop is passed through unchanged and
        /// dwSpeed defaults to 2.
        /// </summary>
        public HikDoResult PTZControlWithSpeed(int lRealHandle,uint dwPTZCommand,uint dwStop,uint dwSpeed=2)
        {
            if (CHCNetSDK.NET_DVR_PTZControlWithSpeed(lRealHandle, dwPTZCommand, dwStop, dwSpeed))
            {
                return new HikDoResult();
            }
            else
            {
                return errorService.GetError();
            }
        }

        public async Task<HikDoResult> PTZControlWithSpeedAsync(int lRealHandle, uint dwPTZCommand, uint dwStop, uint dwSpeed = 2)
        {
            return await Task.Run(()=> {
                if (CHCNetSDK.NET_DVR_PTZControlWithSpeed(lRealHandle, dwPTZCommand, dwStop, dwSpeed))
                {
                    return new HikDoResult();
                }
                else
                {
                    return errorService.GetError();
                }
            }).ConfigureAwait(false);
        }

        public async Task<HikDoResult> PTZControlPresetAsync(int lRealHandle)
        {
            return await Task.Run(() =>
            {
                // The preset command and index are fixed here, so callers cannot choose another
                // preset.
                if (CHCNetSDK.NET_DVR_PTZPreset(lRealHandle, 39, 1))
                {
                    return new HikDoResult();
                }
                else
                {
                    return errorService.GetError();
                }
            }).ConfigureAwait(false);
        }
    }
}
