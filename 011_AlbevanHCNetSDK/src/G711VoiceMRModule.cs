/*
 * Moves G711 voice between the device and managed code. VoiceDataCallBack decodes frames that the
 * SDK hands in and raises ReceivedVoiceDataAction with the decoded bytes. SendDataToDvr encodes a
 * managed block and sends it on the open voice channel. The buffer sizes and the voice handle come
 * from the VoiceModule base.
 */
using System;
using System.Runtime.InteropServices;

namespace Albevan.HCNetSDK
{
    public class G711VoiceMRModule:VoiceModule,IVoiceMrModule
    {
        public G711VoiceMRModule(IErrorService errorService,IParamsConfigModule paramsConfigModule):base(errorService,paramsConfigModule)
        {
        }

        public override void VoiceDataCallBack(int lVoiceComHandle, IntPtr pRecvDataBuffer, UInt32 dwBufSize, byte byAudioFlag, IntPtr pUser)
        {
            // Other flag values are ignored, so nothing is raised for them.
            if (byAudioFlag == 1)//本地录音
            {
                byte[] byVoiceDataG711 = new byte[pInBufferSize];
                unsafe
                {
                    fixed (byte* tempByVoiceDataG711 = byVoiceDataG711)
                    {
                        CHCNetSDK.NET_DVR_DecodeG711Frame(1, pRecvDataBuffer, tempByVoiceDataG711);
                    }
                }
                ReceivedVoiceDataAction?.Invoke(byVoiceDataG711, pInBufferSize);
            }
        }

        public override void SendDataToDvr(byte[] data)
        {

            IntPtr pSendData = Marshal.AllocHGlobal(this.pInBufferSize);
            try
            {
                // Exactly pInBufferSize bytes are copied, so data must be at least that long or
                // Marshal.Copy throws before anything is sent; the finally block still frees the
                // native buffer.
                Marshal.Copy(data, 0, pSendData, this.pInBufferSize);
                byte[] tempByVoiceDataG711 = new byte[this.pOutBufferSize];
                unsafe
                {
                    fixed (byte* pVoiceDataG711 = tempByVoiceDataG711)
                    {
                        CHCNetSDK.NET_DVR_EncodeG711Frame(1, pSendData, pVoiceDataG711);
                        CHCNetSDK.NET_DVR_VoiceComSendData(this.voiceHandle, pVoiceDataG711, (uint)this.pOutBufferSize);
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(pSendData);
            }
        }
    }
}
