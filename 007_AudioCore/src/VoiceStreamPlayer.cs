/*
 * Plays raw PCM pushed in chunks through OnDataReceived, buffering it in a BufferedWaveProvider
 * that a WaveOut reads from. Play builds the buffer and the player, and Stop throws both away.
 * Data that arrives before Play or after Stop is ignored, because the provider is null then.
 */
using NAudio.Wave;
using System;
using Infrastructure;

namespace AudioCore
{
    public class VoiceStreamPlayer : IVoicePlayer
    {
        private IWavePlayer waveOut;

        private BufferedWaveProvider waveProvider;

        private WaveFormat waveFormat;

        public VoiceStreamPlayer()
        {
            // The default format is 16 kHz, 16-bit mono, which is 32000 bytes of audio per second.
            waveFormat = new WaveFormat(16000, 16, 1);
        }

        public VoiceStreamPlayer(int sampleRate, int bitsPerSample, int channel) {

            waveFormat = new WaveFormat(sampleRate, bitsPerSample, channel);
        }

        public void OnDataReceived(byte[] voiceDatas, int length)
        {
            waveProvider?.AddSamples(voiceDatas, 0, length);
        }

        public void Pause()
        {
            waveOut?.Pause();
        }

        public void Play()
        {
            try
            {

                waveProvider = new BufferedWaveProvider(waveFormat);
                // If data arrives faster than it plays, the samples that don't fit are dropped
                // instead of raising an exception.
                waveProvider.DiscardOnBufferOverflow = true;
                waveOut = new WaveOut();
                waveOut.Init(waveProvider);
                waveOut?.Play();
            }
            catch (Exception ex)
            {

                // A failure to open the output device is written to the console, not thrown to the
                // caller.
                ConsoleManager.WriteError("Play============" + ex.Message);
            }
        }

        public void Resume()
        {
            waveOut.Play();
        }

        public void Stop()
        {
            waveProvider?.ClearBuffer();
            waveProvider = null;
            waveOut?.Stop();
            waveOut?.Dispose();
            waveOut = null;
        }
    }
}
