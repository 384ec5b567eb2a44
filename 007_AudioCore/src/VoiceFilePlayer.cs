/*
 * Plays one audio file through a WaveOut player, creating the reader and the player afresh on each
 * Play. Both are released when playback ends or when Stop is called. Pause and Resume act on the
 * current player and do nothing once it has been released.
 */
using NAudio.Wave;

namespace AudioCore
{
    public class VoiceFilePlayer : IVoicePlayer
    {

        public AudioFileReader audioFileReader { get; set; }

        public WaveOut wavePlayer { get; set; }

        private string fileName { get; set; }

        public VoiceFilePlayer(string voiceFileName) {

            this.fileName = voiceFileName;
        }

        public void Play()
        {
            if (string.IsNullOrEmpty(fileName)) return;

            wavePlayer = new WaveOut();
            audioFileReader = new AudioFileReader(fileName);
            // The reader's volume multiplies samples (1 is the file's own level), so 50% is 0.5.
            audioFileReader.Volume = 0.5f;
            wavePlayer.Init(audioFileReader);
            // When the file ends, this handler releases both objects, so a later Play starts from
            // the beginning with new instances.
            wavePlayer.PlaybackStopped += OnPlaybackStopped;
            wavePlayer.Play();
        }

        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            Dispose();
        }

        public void Stop()
        {
            wavePlayer?.Stop();
            // Stopping can also raise PlaybackStopped, so Dispose may run twice; the null checks
            // and resets make the second run do nothing.
            Dispose();
        }

        private void Dispose()
        {
            if (audioFileReader != null)
            {
                audioFileReader.Dispose();
                audioFileReader = null;
            }

            if (wavePlayer != null)
            {
                wavePlayer.Dispose();
                wavePlayer = null;
            }
        }

        public void Pause()
        {
            wavePlayer?.Pause();
        }

        public void Resume()
        {
            // Calling Play after Pause continues from the position where playback was paused.
            wavePlayer?.Play();
        }

        public void OnDataReceived(byte[] voiceDatas, int length)
        {
           
        }
    }
}
