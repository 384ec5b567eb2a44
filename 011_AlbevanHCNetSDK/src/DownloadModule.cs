    /*
     * Downloads recorded video for a time range into a file and lets callers poll progress and
     * stop the transfer. DownloadFileByTimeAsync opens the transfer with a login id and returns
     * the SDK download handle as Data. GetDownloadPos and StopDownloadFile take that handle. The
     * async variants run the same SDK calls on the thread pool. Every failure becomes a
     * HikDoResult from the error service.
     */
    namespace Albevan.HCNetSDK;

    public class DownloadModule(IErrorService _errorService) : IDownloadModule
    {
        public async Task<HikDoResult> DownloadFileByTimeAsync(int loginId, uint channel, string filePath, DateTime startTime, DateTime endTime)
        {
            return await Task.Run(() =>
            {
                // Start and stop times are copied field by field, to the second, into the SDK time
                // structs.
                CHCNetSDK.NET_DVR_PLAYCOND tempModel = new();
                tempModel.dwChannel = channel;
                tempModel.struStartTime.SetDateTime(startTime);
                tempModel.struStopTime.SetDateTime(endTime);
            
                int lFile = CHCNetSDK.NET_DVR_GetFileByTime_V40(loginId,filePath,ref tempModel);
                if (lFile < 0)
                {
                    return _errorService.GetError();
                }

                uint outLen = 0;
                // The handle is returned only after NET_DVR_PLAYSTART succeeds on it; a negative
                // handle has already returned above.
                if (!CHCNetSDK.NET_DVR_PlayBackControl_V40(lFile, CHCNetSDK.NET_DVR_PLAYSTART, IntPtr.Zero, 0, IntPtr.Zero, ref outLen))
                {
                    return _errorService.GetError();
                }
                return new HikDoResult(lFile);
            });
        }

        public async Task<HikDoResult> GetDownloadPosAsync(int downHandler)
        {
            return await Task.Run(() =>
            {
                int temp = CHCNetSDK.NET_DVR_GetDownloadPos(downHandler);
                // A return of 200 is reported as failure, and every other value, negatives
                // included, comes back with Success true and the int in Data.
                if (temp == 200)
                {
                    HikDoResult tempResult = _errorService.GetError();
                    return tempResult;
                }

                return new HikDoResult(temp);
            });
        }

        public HikDoResult GetDownloadPos(int downHandler)
        {
            int temp = CHCNetSDK.NET_DVR_GetDownloadPos(downHandler);
            if (temp == 200)
            {
                HikDoResult tempResul = _errorService.GetError();
                return tempResul;
            }

            return new HikDoResult(temp);
        }

        public async Task<HikDoResult> StopDownloadFileAsync(int downHandler)
        {
            return await Task.Run(() =>
            {
                if (!CHCNetSDK.NET_DVR_StopGetFile(downHandler))
                {
                    HikDoResult tempResul = _errorService.GetError();
                    return tempResul;
                }

                return new HikDoResult();
            });
        }

        public HikDoResult StopDownloadFile(int downHandler)
        {
            if (!CHCNetSDK.NET_DVR_StopGetFile(downHandler))
            {
                HikDoResult tempResul = _errorService.GetError();
                return tempResul;
            }

            return new HikDoResult();
        }
    }
