/*
 * Checks the audio player through the program's status events. One test plays a generated file and
 * keeps the first event that reports playback with a length. The other starts a second file right
 * after a stop and checks that it still plays once the stop's fade-out has passed. Both reuse
 * AudioPlayer.Instance when it exists, so the player is shared and each test stops it in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.audio;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The audio player plays a file through the stand-in of the BASS library (stubs/bass) and reports
	/// its status to the program's listeners.
	/// </summary>
	public class AudioPlayerTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));

		public AudioPlayerTests()
		{
			WebTestApp.Init();
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			// An IOException on delete, such as from a file still open, is swallowed so cleanup
			// never fails the test.
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}

		[Fact]
		public void AudioPlayerPlaysFileAndReportsStatus()
		{
			// 64000 bytes at the stand-in's 128 kbit/s last 4 seconds
			string file = Path.Combine(folder, "song.mp3");
			File.WriteAllBytes(file, new byte[64000]);
			AudioPlayer player = AudioPlayer.Instance ?? PlatformSpecific.Instance.CreateAudioPlayer();

			AudioPlayerInfo playing = null;
			ManualResetEvent got = new ManualResetEvent(false);
			AudioPlayerStatusChangedHandler handler = delegate(AudioPlayerInfo info)
			{
				// Only the first event that is playing and has a nonzero length is kept, and the
				// event is set once; later events leave playing untouched.
				if (info.IsPlaying && info.Length > TimeSpan.Zero && playing == null)
				{
					playing = info;
					got.Set();
				}
			};
			AppEvents.AudioPlayerStatusChanged += handler;
			try
			{
				player.Play(AudioPlayerObject.FromFile(file));
				Assert.True(got.WaitOne(10000));
				Assert.Equal(TimeSpan.FromSeconds(4), playing.Length);
				Assert.Equal(file, playing.Audio.GetFile());
				// The path is upper-cased here and IsPlaying still answers true, so the match
				// ignores the case of the file name.
				Assert.True(player.IsPlaying(AudioPlayerObject.FromFile(file.ToUpperInvariant()), true));
			}
			finally
			{
				AppEvents.AudioPlayerStatusChanged -= handler;
				player.Stop();
			}
		}

		[Fact]
		public void AudioPlayedWhileAStopFadesOutKeepsPlaying()
		{
			string first = Path.Combine(folder, "first.mp3"), second = Path.Combine(folder, "second.mp3");
			File.WriteAllBytes(first, new byte[64000]);
			File.WriteAllBytes(second, new byte[64000]);
			AudioPlayer player = AudioPlayer.Instance ?? PlatformSpecific.Instance.CreateAudioPlayer();
			try
			{
				player.Play(AudioPlayerObject.FromFile(first));
				// Polls up to 50 times at 100 ms, about 5 seconds, until the first file plays, so
				// the stop acts on real playback.
				for (int i = 0; i < 50 && !player.IsPlaying(AudioPlayerObject.FromFile(first), true); i++)
					Thread.Sleep(100);
				player.Stop();
				player.Play(AudioPlayerObject.FromFile(second));
				// past the stop's fade-out
				Thread.Sleep(AudioPlayer.FadeOutTimeStop + TimeSpan.FromSeconds(1.5));
				Assert.True(player.IsPlaying(AudioPlayerObject.FromFile(second), true));
			}
			finally
			{
				player.Stop();
				// Waits out the fade-out so the next test does not start while this sound is still
				// fading.
				Thread.Sleep(AudioPlayer.FadeOutTimeStop + TimeSpan.FromSeconds(0.5));
			}
		}
	}
}
