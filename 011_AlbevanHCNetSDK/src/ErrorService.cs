/*
 * Turns the SDK's last error code into a failed HikDoResult whose message is the HikError
 * description.
 */
namespace Albevan.HCNetSDK;

public class ErrorService : IErrorService
{
    public HikDoResult GetError()
    {
        int errorCode = CHCNetSDK.NET_DVR_GetLastError();
        string errorMessage = ((HikError)errorCode).GetEnumDescription();
        return new HikDoResult(false, errorMessage);
    }
}
