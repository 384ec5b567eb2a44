/*
 * Captures PCM audio from a WaveIn device in a format the caller chooses. Each captured buffer
 * goes to OnAudioCapturedAction and, if a path was given, is also appended to a WAV file.
 * StartRecord wires both events before recording begins. StopRecord detaches the callback and
 * stops capture, and the file writer is closed from the RecordingStopped event.
 */
using NAudio.Wave;
using System;

namespace AudioCore
{
    /// <summary>
    /// NAudio的音频录制
    /// </summary>
    public class VoiceRecord
    {
        public Action<byte[], int> OnAudioCapturedAction { get; set; }

        public WaveIn mWavIn;

        public WaveFileWriter mWavWriter;

        public bool StartRecord(int sampleRate, int bitsPerSample, int channels, string saveFilePathName = "")
        {
            if (WaveIn.DeviceCount > 0)
            {
                mWavIn = new WaveIn();
                // Block align is bytes per frame and the average rate is bytes per second: 44100
                // Hz, 2 channels and 16 bits give 4 and 176400.
                mWavIn.WaveFormat = NAudio.Wave.WaveFormat.CreateCustomFormat(NAudio.Wave.WaveFormatEncoding.Pcm, sampleRate, channels, sampleRate * channels * bitsPerSample / 8, channels * bitsPerSample / 8, bitsPerSample);

                mWavIn.DataAvailable += MWavIn_DataAvailable;

                mWavIn.RecordingStopped += MWavIn_RecordingStopped;

                //如果需要保存录制的音频，就可以填写文件路径
                if (!string.IsNullOrEmpty(saveFilePathName))
                {

                    mWavWriter = new WaveFileWriter(saveFilePathName, mWavIn.WaveFormat);
                }


                mWavIn.StartRecording();

                return true;
            }

            return false;
        }

        /// <summary>
        /// 有没有麦克风
        /// </summary>
        /// <returns></returns>
        public bool HasDevice()
        {
            return WaveIn.DeviceCount > 0;
        }

        public void StopRecord()
        {
            // Cleared first so that buffers still delivered while capture winds down are not
            // passed to the caller; the file writer still receives them until recording stops.
            OnAudioCapturedAction = null;

            mWavIn?.StopRecording();
            mWavIn?.Dispose();
            mWavIn = null;
        }

        private void MWavIn_RecordingStopped(object sender, StoppedEventArgs e)
        {
            // Closing the writer finishes the WAV file, so its header carries the final data
            // length.
            mWavWriter?.Close();
            mWavWriter = null;
        }

        private void MWavIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            if (mWavWriter != null)
            {
                // Only the first BytesRecorded bytes of the buffer hold new audio, so only that
                // many are written and passed on.
                mWavWriter.Write(e.Buffer, 0, e.BytesRecorded);
            }

            OnAudioCapturedAction?.Invoke(e.Buffer, e.BytesRecorded);
        }
    }
}
