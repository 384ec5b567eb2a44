/*
 * Plays WAV audio from a path or a stream through one SoundPlayer, with a looping mode that blocks
 * one-shot sounds. PlayLooping sets isLooping, only Stop clears it, and while it is set PlayWav
 * does nothing.
 */
using System.IO;
using System.Media;

namespace CybeLix.RenbeNor
{
	public class WavSoundPlayThread
	{
		private static readonly object padlock = new object();
		public WavSoundPlayThread()
		{
			soundPlayer = new SoundPlayer();
		}
		private SoundPlayer soundPlayer;
		private bool isLooping;
		/// <summary>
		///播放音频播放源
		/// </summary>
		/// <param name="path"></param>
		public void PlayLooping(string path)
		{
			// Any sound already set is stopped before its source is replaced by the new one.
			if (!string.IsNullOrEmpty(soundPlayer.SoundLocation))
			{
				soundPlayer.Stop();
			}
			soundPlayer.SoundLocation = path;
			soundPlayer.PlayLooping();
			isLooping = true;
		}

		/// <summary>
		///播放音频播放源
		/// </summary>
		/// <param name="stream"></param>
		public void PlayLooping(Stream stream)
		{
			if (soundPlayer.Stream != null)
			{
				soundPlayer.Stop();
			}
			soundPlayer.Stream = stream;
			soundPlayer.PlayLooping();
			isLooping = true;
		}
		/// <summary>
		/// 播放音频
		/// </summary>
		/// <param name="path"></param>
		public void PlayWav(string path)
		{
			if (!isLooping)
			{
				soundPlayer.SoundLocation = path;
				soundPlayer.Play();
			}
		}

		/// <summary>
		/// 播放音频
		/// </summary>
		/// <param name="stream"></param>
		public void PlayWav(Stream stream)
		{
			if (!isLooping)
			{
				soundPlayer.Stream = stream;
				soundPlayer.Play();
			}
		}

		/// <summary>
		/// 停止播放
		/// </summary>
		public void Stop()
		{
			// Stops playback only when a source has been set, but clears isLooping either way so
			// that PlayWav works again.
			if (!string.IsNullOrEmpty(soundPlayer.SoundLocation) || soundPlayer.Stream != null)
			{
				soundPlayer.Stop();
			}
			isLooping = false;
		}
	}
}
