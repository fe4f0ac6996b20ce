using System;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.audio;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 8, media: the audio player plays a posted file that is not downloaded by streaming it
	/// from the news server through the video server into the BASS stand-in (stubs/bass).
	/// </summary>
	public class MediaJobTests
	{
		[Fact]
		public void AudioPlayerStreamsPostedFileFromNewsServer()
		{
			WebTestApp.Init();
			AppConfig.Instance.Set(NewsServerList.KeyNntpServer, BackendServers.Host);
			AppConfig.Instance.SetNntpPort(BackendServers.NntpPort);
			AppConfig.Instance.SetEnableSSL(false);
			NewsServerList.Instance.ForceReload();
			// 48000 bytes at the stand-in's 128 kbit/s last 3 seconds
			Article article = new Article();
			article.Subject = "media job \"song.mp3\" yEnc (1/1)";
			article.MessageID = BackendServers.PostYenc(article.Subject, "song.mp3", new byte[48000]);
			article.Newsgroup = BackendServers.Group;
			article.Size = 48000;
			AudioPlayer player = AudioPlayer.Instance ?? PlatformSpecific.Instance.CreateAudioPlayer();
			// a stop still fading out would end the new play when done
			WaitStopped(player);

			AudioPlayerInfo loaded = null;
			ManualResetEvent got = new ManualResetEvent(false);
			AudioPlayerStatusChangedHandler handler = delegate(AudioPlayerInfo info)
			{
				if (info.Audio != null && info.Audio.GetArticle() == article && info.IsPlaying && info.DownloadedRatio >= 1 && info.Length > TimeSpan.Zero && loaded == null)
				{
					loaded = info;
					got.Set();
				}
			};
			AppEvents.AudioPlayerStatusChanged += handler;
			try
			{
				player.Play(AudioPlayerObject.FromArticle(article));
				Assert.True(got.WaitOne(20000));
				Assert.Equal(TimeSpan.FromSeconds(3), loaded.Length);
				Assert.True(loaded.Audio.IsStreaming());
				Assert.True(player.IsPlaying(AudioPlayerObject.FromArticle(article), true));
			}
			finally
			{
				AppEvents.AudioPlayerStatusChanged -= handler;
				player.Stop();
				WaitStopped(player);
			}
		}

		private static void WaitStopped(AudioPlayer player)
		{
			for (int i = 0; i < 100 && player.IsPlaying(); i++)
				Thread.Sleep(50);
		}
	}
}
