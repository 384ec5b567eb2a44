/*
 * Runs a G722 voice talk session. The constructor creates one native decoder and one native
 * encoder. Incoming frames are decoded and passed to ReceivedVoiceDataAction, and outgoing buffers
 * are encoded and sent on the base class's session handle. Dispose stops the session before
 * releasing both native objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Albevan.HCNetSDK;

/// <summary>
/// G722对讲模块
/// </summary>
public class G722VoiceMRModule : VoiceModule, IVoiceMrModule
{

	/// <summary>
	/// 解码器对象指针
	/// </summary>
	private readonly IntPtr decoderIntPtr = IntPtr.Zero;

	/// <summary>
	/// 编码器对象指针
	/// </summary>
	private readonly IntPtr encoderIntPtr = IntPtr.Zero;

	/// <inheritdoc/>
	public G722VoiceMRModule(IErrorService errorService, IParamsConfigModule paramsConfigModule) : base(errorService, paramsConfigModule)
	{
		// One 80-byte encoded frame decodes to 1280 bytes, and 1280 input bytes encode to one
		// 80-byte frame.
		pInBufferSize = 1280;
		pOutBufferSize = 80;
		decoderIntPtr = CHCNetSDK.NET_DVR_InitG722Decoder(16000);
		encoderIntPtr = CHCNetSDK.NET_DVR_InitG722Encoder();
	}

	/// <inheritdoc/>
	public override unsafe void VoiceDataCallBack(int lVoiceComHandle, IntPtr pRecvDataBuffer, uint dwBufSize, byte byAudioFlag, IntPtr pUser)
	{
		// Frames whose flag is not 1, or whose size is not exactly 80 bytes, are dropped without
		// being decoded.
		if (byAudioFlag != 1 || dwBufSize != pOutBufferSize) return;

		byte[] data = new byte[pInBufferSize];
		fixed (byte* newData = data)
		{
			if (CHCNetSDK.NET_DVR_DecodeG722Frame(decoderIntPtr, pRecvDataBuffer, newData))
			{
				ReceivedVoiceDataAction?.Invoke(data, pInBufferSize);
			}
		}
	}

	/// <inheritdoc/>
	public unsafe override void SendDataToDvr(byte[] data)
	{
		IntPtr pSendBuf = Marshal.AllocHGlobal(pInBufferSize);
		try
		{
			// data must hold at least 1280 bytes or Marshal.Copy throws; the finally block still
			// frees the unmanaged buffer.
			Marshal.Copy(data, 0, pSendBuf, pInBufferSize);
			byte[] byteArray = new byte[pOutBufferSize];
			fixed (byte* pByteArray = byteArray)
			{
				CHCNetSDK.NET_DVR_EncodeG722Frame(encoderIntPtr, pSendBuf, pByteArray);
				CHCNetSDK.NET_DVR_VoiceComSendData(voiceHandle, pByteArray, (uint)pOutBufferSize);
			}
		}
		finally
		{
			Marshal.FreeHGlobal(pSendBuf);
		}
	}

	protected override void Dispose(bool disposing)
	{
		// The session is stopped first, so no callback decodes with a released decoder.
		base.Dispose(disposing);
		if (decoderIntPtr != IntPtr.Zero)
		{
			CHCNetSDK.NET_DVR_ReleaseG722Decoder(decoderIntPtr);
		}
		if (encoderIntPtr != IntPtr.Zero)
		{
			CHCNetSDK.NET_DVR_ReleaseG722Encoder(encoderIntPtr);
		}
	}
}
