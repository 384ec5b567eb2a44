/*
 * Opens a voice talk session that discards incoming audio, without the base class's check that the
 * channel is free.
 */
using System;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK;


/// <summary>
/// 语音对讲模块
/// </summary>
public class VoiceIntercomMdoule : VoiceModule
{
	/// <inheritdoc/>
	public VoiceIntercomMdoule(IErrorService errorService, IParamsConfigModule paramsConfigModule) : base(errorService, paramsConfigModule)
	{
	}

	
	/// <inheritdoc/>
	public override async Task<HikDoResult> OpenVoice(int loginId, uint channel)
	{
		return await Task.Run(()=> {
			try
			{
				// The empty callback is kept in a field so it stays referenced while the session
				// uses it.
				voiceDataCallBackEvent = (lVoiceComHandle, pRecvDataBuffer, dwBufSize, byAudioFlag, pUser) =>
				{
					//不做处理
				};
				voiceHandle = CHCNetSDK.NET_DVR_StartVoiceCom_V30(loginId, channel, false, voiceDataCallBackEvent, IntPtr.Zero);
				if (voiceHandle < 0)
				{
					voiceHandle = -1;
					return errorService.GetError();
				}
				return new HikDoResult(voiceHandle);
			}
			catch (Exception ex)
			{
				// Any exception becomes a failed result that carries its message.
				return new HikDoResult(false, ex.Message);
			}
		});
	}
}
