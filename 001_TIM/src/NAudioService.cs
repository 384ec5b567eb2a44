/*
 * Plays sound files and records microphone input to WAV files through NAudio, usually reached
 * through the shared GetInstance object. Playback handles one sound at a time. Each new play first
 * closes the previous one and fires its stop callback, and a sound's own callback fires when it
 * ends or fails to start. Recording writes captured buffers to the file while holding the lock
 * that also guards instance creation. It ends on StopRecord or after sixty seconds of audio. On
 * that stop it reports the file name, byte length and whole seconds to the registered callback,
 * then releases the device and file.
 */
using NAudio.Wave;
using System;

namespace TIM
{
    public class NAudioService
    {
        /// <summary>
        /// Created lazily by GetInstance; no constructor is declared, so other instances can still
        /// be made with new.
        /// </summary>
        private static NAudioService mInstance;

        //录制最大时长
        private static object lockobj = new object();
        /// <summary>
        /// The recording cap in seconds. With the 4000-byte-per-second format set in StartRecord,
        /// it allows 240,000 data bytes.
        /// </summary>
        private const int MaxTime = 60;

        /// <summary>
        /// Playback state is static and so shared by every instance, unlike the recording
        /// properties.
        /// </summary>
        private static WaveOut waveOut {
            get;set;
        }
        private static AudioFileReader audioFile { get; set; }
        public WaveInEvent mWavIn { get; set; }

        public WaveFileWriter mWavWriter { get; set; }

        /// <summary>
        /// Receives the stop report; when null, recording ends without any notification.
        /// </summary>
        public ISoundRecordCallback _soundRecordCallback { get; set; }

        public static NAudioService GetInstance
        {
            get
            {
                // The outer test skips the lock once the instance exists. The inner test stops two
                // threads that both saw null from each creating an instance.
                if (mInstance == null)
                {
                    lock (lockobj)
                    {
                        if (mInstance == null)
                        {
                            mInstance = new NAudioService();
                        }
                    }
                }
                return NAudioService.mInstance;
            }
        }
        /// <summary>
        /// 播放停止
        /// </summary>
        private System.Action stoppedAction { get; set; }

        /// <summary>
        /// 播放音频录音
        /// </summary>
        /// <param name="soundPath"></param>
        public void PalySound(string soundPath,System.Action action= null)
        {
            try
            {
                // Releases any sound still loaded and runs its callback before the new one starts.
                Close();
                waveOut = new WaveOut();
                audioFile = new AudioFileReader(soundPath);
                waveOut.Init(audioFile);
                //绑定播放完成事件
                waveOut.PlaybackStopped += WaveOut_PlaybackStopped;
                //记录播放停止回调
                stoppedAction = action;
                waveOut.Play();
            }
            catch (Exception)
            {
                // If any step throws, for example AudioFileReader on a missing file, the partial
                // objects are torn down and the caller's callback still runs.
                Close();
                action?.Invoke();
            }
        }

        /// <summary>
        /// Does nothing when no player exists, so the stored callback is only invoked and cleared
        /// while a sound is loaded.
        /// </summary>
        private void Close()
        {
            if (waveOut != null)
            {
                //释放句柄
                stoppedAction?.Invoke();
                waveOut?.Stop();
                // Detaching here stops later stop events from this player reaching the handler.
                waveOut.PlaybackStopped -= WaveOut_PlaybackStopped;
                waveOut?.Dispose();
                waveOut = null;
                audioFile?.Dispose();
                audioFile = null;

                stoppedAction = null;
            }
        }

        /// <summary>
        /// Runs the callback when the device finishes or is stopped, but does not release the
        /// player; that waits for the next Close.
        /// </summary>
        private void WaveOut_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            //正常播放停止
            stoppedAction?.Invoke();
        }

        /// <summary>
        /// Returns 0 once capture has started and -1 if any step threw. On failure,
        /// StopRecord(false) releases whatever was created without sending a report.
        /// </summary>
        public int StartRecord(string filePath)
        {
            try
            {
                mWavIn = new WaveInEvent();
                // 4000 Hz, 8-bit, mono: 4000 samples × 1 byte × 1 channel gives 4000 bytes per
                // second.
                mWavIn.WaveFormat = new WaveFormat(4000, 8, 1);
                //绑定数据可用
                mWavIn.DataAvailable += MWavIn_DataAvailable;
                mWavWriter = new WaveFileWriter(filePath, mWavIn.WaveFormat);
                mWavIn.StartRecording();
                return 0;
            }
            catch (Exception)
            {
                StopRecord(false);
                return -1;
            }
        }

        /// <summary>
        /// When nothing is recording, the null checks make this a no-op. Passing false skips the
        /// report, as StartRecord's failure path does.
        /// </summary>
        public void StopRecord(bool needCallBack = true)
        {
            // Taken with the data handler's lock, so a buffer is never written while the writer
            // closes.
            lock (lockobj)
            {
                //先执行完成回调，再释放对象
                if (needCallBack && mWavWriter != null)
                    _soundRecordCallback?.OnStopRecordingCallabck(mWavWriter.Filename, mWavWriter.Length, (int)mWavWriter.TotalTime.TotalSeconds); 

                //释放对象
                if (mWavIn != null)
                {
                    mWavIn?.StopRecording();
                    mWavIn?.Dispose();
                    mWavIn = null;
                }

                //完成写入
                if (mWavWriter != null)
                {
                    // Closing the writer finalizes the WAV header with the data length, so the
                    // file is complete only after this.
                    mWavWriter?.Close();
                    mWavWriter = null;
                }
            }
        }
        /// <summary>
        /// Runs for each captured buffer. Because lockobj is re-entrant for the same thread, the
        /// StopRecord call below can take it again without deadlocking.
        /// </summary>
        private void MWavIn_DataAvailable(object sender, WaveInEventArgs e)
        {
            lock (lockobj)
            {
                // Buffers the capture thread still delivers after a stop find no writer and are
                // dropped.
                if (mWavWriter == null) return;
                mWavWriter.Write(e.Buffer, 0, e.BytesRecorded);
                // The check follows the write, so the last buffer is kept. For example, once
                // Position passes 4000 × 60 = 240,000 bytes, recording stops and the callback is
                // sent.
                if (mWavWriter.Position > mWavIn.WaveFormat.AverageBytesPerSecond * MaxTime)
                {
                    StopRecord(true);
                }
            }
        }
    }
}
