/*
 * Plays audio items through one hidden wxWidgets MediaCtrl that is shared by every instance of the
 * class. DoPlay only loads media: first a local file, and otherwise an HTTP URL that a local web
 * server builds for the item's article. Playback itself starts when the control raises its loaded
 * event, which begins a fade-in. Pause, stop and continue all ramp the volume with DoFading; pause
 * and fade-in run on worker threads, and stop runs on the calling thread. When a track finishes,
 * the item returned by GetNext is handed to the global AudioPlayer instance.
 */
using System;
using System.Threading;
using NntpApp.nntp;
using NntpApp.forms;
using NntpApp.nntp.audio;
using wx;

namespace NntpApp.nntp.audio
{
	/// <summary>
	/// MediaCtrl Player
	/// 
	/// </summary>
	public class AudioPlayerWxMedia : AudioPlayer
	{
		/// <summary>
		/// Static, so every instance shares one control. It is also the lock object for load, stop
		/// and seek.
		/// </summary>
		protected static	MediaCtrl 	mediaControl = null;
		
		public AudioPlayerWxMedia(string backend)
		{
			// Only the first constructor creates the control. Its events stay bound to that first
			// instance's handlers, and the backend argument of later calls is ignored.
			if (mediaControl == null)
			{
				mediaControl = new MediaCtrl(ZalraDor.Instance.WxWidgetsControl, -1, "", new System.Drawing.Point(-1, -1), new System.Drawing.Size(-1, -1), 0, backend);
				mediaControl.Visible = false;

				// Attach events
				mediaControl.EVT_MEDIA_LOADED(new EventListener(OnMediaLoaded));
				mediaControl.EVT_MEDIA_STOP(new EventListener(OnMediaStop));
				mediaControl.EVT_MEDIA_FINISHED(new EventListener(OnMediaFinished));
			}
		}
		
		//////////////////////////////////////////////////////////////////////////
		// Event
		//////////////////////////////////////////////////////////////////////////
		
		public void OnMediaLoaded(object sender, Event e)
		{
			AppLog.Trace("AudioPlayerWxMedia.OnMediaLoaded", "");
			AudioPlayerObject playerObject = base.currentAudio;
			// If a stop began while loading, the loaded media is left silent and is not played.
			if (!stopping && playerObject != null)
			{
				FadedPlay();
				UpdateStatus();
				AppEvents.FireAudioPlayerModeChanged(playerObject);
				isStreaming = playerObject.IsStreaming();
			}
		}

		public void OnMediaStop(object sender, Event e)
		{
		}
		
		public void OnMediaFinished(object sender, Event e)
		{
			// Chains to the following item when the current one ends. If GetNext returns null,
			// playback simply stops.
			AudioPlayerObject playerObject = base.currentAudio.GetNext();
			if (playerObject != null)
			{
				// Cleared before the next item starts, so the switch to it does not emit status
				// events.
				base.sendStatusEvents = false;
				AudioPlayer.Instance.Play(playerObject);
			}
		}
		
		
		//////////////////////////////////////////////////////////////////////////
		// Play
		//////////////////////////////////////////////////////////////////////////
		
		protected override void DoPlay(AudioPlayerObject audio)
		{
			lock (mediaControl)
			{
				AppLog.Trace("AudioPlayerWxMedia.DoPlay", "Plau audio=" + audio.GetTitle());
				AppLog.Trace("AudioPlayerWxMedia.DoPlay", "On UI thread=" + (Thread.CurrentThread == System.Windows.Forms.Application.WxWidgetsApplication.OwnerThread));
				string file = audio.GetFile();
				bool ret = false;
				// A null file skips straight to streaming. A file that fails to load also falls
				// through to streaming below.
				if (file != null)
				{
					AppLog.Trace("AudioPlayerWxMedia.DoPlay", "Load file");
					ret = mediaControl.LoadFile(file);
					AppLog.Trace("AudioPlayerWxMedia.DoPlay", "Loaded=" + ret.ToString());
				}
				if (!ret)
				{
					AppLog.Trace("AudioPlayerWxMedia.DoPlay", "Start stream");
					Article article = audio.GetArticle();
					if (article != null)
					{
						// The URL points at the port the web server listens on and is served as
						// audio/mpeg, so the control loads it over HTTP instead of from disk.
						int port = StartWebserver();
						string url = FileStreamServlet.Instance.CreateURL(
															article,
															article.GetNewsgroup(null), 
															null, null, port, "audio/mpeg", null);
						AppLog.Trace("AudioPlayerWxMedia.DoPlay", "Load url=" + url);
						ret = mediaControl.LoadURI(url);
					}
				}
			}
		}

		protected override void DoContinue()
		{
			FadedPlay();
		}

		protected override void DoPause()
		{
			// The fade sleeps for its whole duration, so it runs on its own thread and the caller
			// is not blocked.
			Thread t = new Thread(new ThreadStart(DoFadedPause));
			t.Start();
		}
		
		protected void FadedPlay()
		{
			AppLog.Trace("AudioPlayerWxMedia.FadedPlay", "");
			// Volume is zeroed before Play so the sound starts silent. DoFadeInPlay then raises it
			// to the player's volume.
			mediaControl.Volume = 0.0;
			bool ok = mediaControl.Play();
			// start thread
			Thread t = new Thread(new ThreadStart(DoFadeInPlay));
			t.Start();
		}

		
		//////////////////////////////////////////////////////////////////////////
		// Others
		//////////////////////////////////////////////////////////////////////////
		
		protected override void DoStop(bool sendStatusEvents)
		{
			// The fade-out runs on the caller's thread while the lock is held, so stopping blocks
			// for FadeOutTimeStop before Stop is called.
			lock (mediaControl)
			{
				this.sendStatusEvents = sendStatusEvents;
				// fade out
				DoFading(FadeOutTimeStop, mediaControl.Volume, 0.0);
				mediaControl.Stop();
			}
		}
		
		protected override void DoSeek(double relPosition)
		{
			lock (mediaControl)
			{
				// relPosition is a fraction of the length. For example, a length of 200000 with
				// 0.25 seeks to 50000 from the start.
				mediaControl.Seek((long)(mediaControl.Length * relPosition), SeekMode.wxFromStart);
			}
		}
		
		//////////////////////////////////////////////////////////////////////////
		// Fading
		//////////////////////////////////////////////////////////////////////////
		
		private void DoFading(TimeSpan duration, double volStart, double volEnd)
		{
			// The loop sets eleven volumes, including both end points. For a 1 s fade from 1.0 to
			// 0.0, each step sleeps 100 ms and the volume goes 1.0, 0.9, … 0.0.
			int stepCount = 10;
			int stepMillis = (int)(duration.TotalMilliseconds / stepCount);
			for (int i = 0; i <= stepCount; i++)
			{
				double part = (((double)i) / stepCount);
				double vol = (1.0 - part) * volStart + part * volEnd;
				mediaControl.Volume = vol;
				Thread.Sleep(stepMillis);
			}
		}
		
		protected override void DoSetVolume(double volume)
		{
			mediaControl.Volume = volume;
		}
		
		//////////////////////////////////////////////////////////////////////////
		// Status
		//////////////////////////////////////////////////////////////////////////
		
		protected override void DoGetUpdateStatus(AudioPlayerInfo info)
		{
			if (mediaControl != null)
			{
				AppLog.Trace("AudioPlayerWxMedia.DoGetUpdateStatus", "");
				// Each read has its own try, so a failing position read still lets length and
				// download progress be filled in.
				try
				{
					// Position
					info.Position = TimeSpan.FromMilliseconds(mediaControl.Tell());
				}
				catch
				{
				}

				try
				{
					// Length
					info.Length = TimeSpan.FromMilliseconds(mediaControl.Length);
				}
				catch
				{
				}
				AppLog.Trace("AudioPlayerWxMedia.DoGetUpdateStatus", "isStreaming=" + isStreaming);
				if (isStreaming)
				{
					try
					{
						long progress = mediaControl.GetDownloadProgress();
						long total = mediaControl.GetDownloadTotal();
						// With no known total the ratio is left unchanged, which avoids dividing
						// by zero. Otherwise it is clamped to 0..1; for example, 300 of 1200 gives
						// 0.25.
						if (total > 0)
						{
							info.DownloadedRatio = Math.Max(0.0, Math.Min(1.0, ((double)progress) / total));
						}
						AppLog.Trace("AudioPlayerWxMedia.DoGetUpdateStatus", "progress=" + progress + ",total=" + total + ",ratio=" + info.DownloadedRatio);
					}
					catch
					{
					}
				}
			}
		}

		/// <summary>
		/// Called during pausing
		/// </summary>
		private void DoFadedPause()
		{
			DoFading(FadeOutTimePause, mediaControl.Volume, 0.0);
			mediaControl.Pause();
		}
		
		/// <summary>
		/// Called during unpausing
		/// </summary>
		private void DoFadeInPlay()
		{
			// The fade-in target is the global player's volume, not a value passed in.
			DoFading(FadeInTimePause, 0.0, AudioPlayer.Instance.Volume);
		}
	}
}
