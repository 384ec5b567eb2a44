/*
 * Base voice talk session on one device channel, with its handle kept in voiceHandle, where -1
 * means closed. OpenVoice first uses the device work state to check that the audio channel is
 * free, then keeps the callback in a field and starts the session. Each received frame is
 * G711-decoded into a pInBufferSize buffer and passed to ReceivedVoiceDataAction. Subclasses
 * change the buffer sizes and override the callback and sending. CloseVoice or Dispose stops the
 * session.
 */
using System;
using System.Threading.Tasks;

namespace Albevan.HCNetSDK;

/// <summary>
/// 语音对讲基类
/// </summary>
public class VoiceModule : IVoiceModule
{
	/// <summary>
	/// 音频回放
	/// </summary>
	public Action<byte[], int> ReceivedVoiceDataAction { get ; set ; }
	/// <summary>
	/// 语音句柄
	/// </summary>
	protected int voiceHandle = -1;
	/// <summary>
	/// 单次解码传输大小（解码前）
	/// </summary>
	protected int pInBufferSize = 320;
	/// <summary>
	/// 单次解码传输大小（解码后）
	/// </summary>
	protected int pOutBufferSize = 160;
	/// <summary>
	/// 语音数据回调函数
	/// </summary>
	protected CHCNetSDK.VOICEDATACALLBACKV30 voiceDataCallBackEvent;
	/// <summary>
	/// 错误服务
	/// </summary>
	protected readonly IErrorService errorService;
	/// <summary>
	/// 参数服务模块
	/// </summary>
	protected readonly IParamsConfigModule paramsConfigModule;
	/// <inheritdoc/>
	public VoiceModule(IErrorService errorService, IParamsConfigModule paramsConfigModule)
	{
		this.errorService = errorService;
		this.paramsConfigModule = paramsConfigModule;
	}

	/// <inheritdoc/>
	public async Task<HikDoResult> CloseVoice()
	{
		// With no open session, nothing is stopped and a default result is returned.
		if (voiceHandle < 0) return new HikDoResult();

		if(await Task.Run(() =>
		{
			return CHCNetSDK.NET_DVR_StopVoiceCom(voiceHandle);
		}).ConfigureAwait(false))
		{
			// The handle is cleared only after a successful stop, so a failed stop leaves it in
			// place for another attempt.
			voiceHandle = -1;
			return new HikDoResult();
		}
		else
		{
			return errorService.GetError();
		}
	}

	/// <inheritdoc/>
	public async virtual Task<HikDoResult> OpenVoice(int loginId, uint channel)
	{
		var state = await GetVoiceChannelStatus(loginId,channel);
		if (!state.Success) return state;
		voiceDataCallBackEvent = VoiceDataCallBack;//申明变量防止回调函数被释放（很重要）
		voiceHandle = await Task.Run(() =>
		{
			return CHCNetSDK.NET_DVR_StartVoiceCom_MR_V30(loginId, channel, voiceDataCallBackEvent, IntPtr.Zero);
		}).ConfigureAwait(false);
		// On failure the negative handle is kept, and CloseVoice and GetVoiceHandle both treat it
		// as closed.
		if (voiceHandle < 0)
		{
			return errorService.GetError();
		}

		return new HikDoResult();
	}

	/// <inheritdoc/>
	public async virtual void SendDataToDvr(byte[] data)
	{
		// The base class sends nothing; subclasses encode and send the data.
		await Task.CompletedTask;
	}

	/// <inheritdoc/>
	public async virtual Task<HikDoResult> GetVoiceChannelStatus(int loginId, uint channel)
	{
		await Task.CompletedTask;
		var state = paramsConfigModule.GetDeviceWorkState(loginId);
		// If the work state cannot be read, the channel is treated as free.
		if (!state.Success) return new HikDoResult();
		// Channels are 1-based, so channel 1 reads byAudioInChanStatus[0]; any nonzero status
		// means the channel is occupied.
		if(((CHCNetSDK.NET_DVR_WORKSTATE_V40)state.Data).byAudioInChanStatus[channel - 1] == 0)
		{
			return new HikDoResult();
		}
		else
		{
			return new HikDoResult(false,"语音通道被占用");
		}
	}

	/// <inheritdoc/>
	public unsafe virtual void VoiceDataCallBack(int lVoiceComHandle, IntPtr pRecvDataBuffer, uint dwBufSize, byte byAudioFlag, IntPtr pUser)
	{
		byte[] data = new byte[pInBufferSize];
		// Only frames flagged 1 are decoded and passed on.
		if (byAudioFlag != 1) return;
		fixed (byte* newData = data)
		{
			CHCNetSDK.NET_DVR_DecodeG711Frame(1u, pRecvDataBuffer, newData);
		}
		ReceivedVoiceDataAction?.Invoke(data, pInBufferSize);
	}

	/// <inheritdoc/>
	public HikDoResult GetVoiceHandle()
	{
		// A handle of 0 counts as an open session.
		if (voiceHandle > -1)
		{
			return new HikDoResult(voiceHandle);
		}
		else
		{
			return new HikDoResult(false,"倾向打开对讲");
		}
	}

	/// <inheritdoc/>
	public void Dispose()
	{
		Dispose(true);
		GC.SuppressFinalize(this);
	}

	/// <summary>
	/// 释放
	/// </summary>
	/// <param name="disposing"></param>
	protected virtual void Dispose(bool disposing)
	{
		// An open session is stopped first, so the SDK no longer holds the callback dropped below.
		if (voiceHandle >= 0) CHCNetSDK.NET_DVR_StopVoiceCom(voiceHandle);
		// Dropping both delegates lets the callback and any subscriber be collected.
		voiceDataCallBackEvent = null;
		ReceivedVoiceDataAction = null;
		voiceHandle = -1;
		
	}
}
