/*
 * Plays local files or streamed articles by trying VLC first, then the built-in media player form,
 * then the system's default handler. PlayerWindows chooses the player, and for an article not yet
 * on disk it starts VideoServer and passes a FileStreamServlet URL instead of a path.
 * MediaPlayerUtil checks once whether the media player can be used and opens the single
 * MediaPlayerForm on the main form's UI thread. MediaPlayerForm restores its position and size
 * from AppConfig and writes them back through a delayed task after moves or resizes.
 */
using System;
using System.Drawing;
using System.Threading;
using System.ComponentModel;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.nntp.video;
using NntpApp.nntp.server;
using NntpApp.nntp;
using NntpApp.audio;

namespace NntpApp.nntp.audio
{
	public class MediaPlayerForm : Form
	{
		/// <summary>
		/// Set by each constructor and cleared in Dispose, so OpenForm can reuse an open window;
		/// the tester form in IsMediaPlayerInstalled sets it and then clears it.
		/// </summary>
		public static MediaPlayerForm Instance;
		
		DelayedTask storeLocationTask;

		private System.ComponentModel.Container components = null;

		public MediaPlayerForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Text = "";

			InitWindow();

			// Saving goes through a DelayedTask with a 1000 ms delay rather than running directly
			// on each move or resize.
			storeLocationTask = new DelayedTask(1000, new ThreadStart(StoreLocation));


			Instance = this;

			// If the main form's Instance is null this throws, and IsMediaPlayerInstalled then
			// treats the player as unavailable.
			Icon = ZalraDor.forms.ZalraDorForm.Instance.Icon;

			WinUtil.InitColors(this);
		}

		static MediaPlayerForm()
		{
			Instance = null;
		}


		#region ZalraDor methods

		/// <summary>
		/// Only the window title is set from title; url is not used here.
		/// </summary>
		public void Play(string url, string title)
		{
			SetFileInfo(title);
		}

		public void StopPlaying()
		{
		}

		public void SetFileInfo(string title)
		{
			this.Text = title;
		}

		#endregion


		void InitWindow()
		{
			// Stored values default to the current location and size, and any config error leaves
			// the window where it is.
			try
			{
				// sizes
				Point where = new Point(
					AppConfig.Instance.GetInt(AppConfig.KeyMediaPlayerLoc_X,Location.X),
					AppConfig.Instance.GetInt(AppConfig.KeyMediaPlayerLoc_Y,Location.Y)
					);
				Size size = new Size(
					AppConfig.Instance.GetInt(AppConfig.KeyMediaPlayerLoc_W,Width),
					AppConfig.Instance.GetInt(AppConfig.KeyMediaPlayerLoc_H,Height)
					);

				Location = where;
				Size = size;
			}
			catch(Exception)
			{
			}
		}

		void MoveOrResize()
		{
			try
			{
				if(storeLocationTask!=null)
				{
					storeLocationTask.Run();
				}
			}
			catch(Exception)
			{
			}
		}

		void StoreLocation()
		{
			try
			{
				// The delayed run can fire after the form has closed, so a disposed form saves
				// nothing.
				if(!IsDisposed)
				{			
					// remember size
					AppConfig.Instance.Set(AppConfig.KeyMediaPlayerLoc_X, Location.X);
					AppConfig.Instance.Set(AppConfig.KeyMediaPlayerLoc_Y, Location.Y);
					AppConfig.Instance.Set(AppConfig.KeyMediaPlayerLoc_W, Width);
					AppConfig.Instance.Set(AppConfig.KeyMediaPlayerLoc_H, Height);
					AppConfig.Instance.Save();
				}
			}
			catch
			{
			}
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Clearing Instance lets the next OpenForm build a new window.
				Instance = null;

				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
		}

		#endregion

		void OnResize(object sender, EventArgs e)
		{
			MoveOrResize();
		}
		void OnMove(object sender, EventArgs e)
		{
			MoveOrResize();
		}
	}

	public static class MediaPlayerUtil
	{
		static bool initialized;
		static bool playerAvailable;

		static MediaPlayerUtil()
		{
			initialized = false;
		}

		/// <summary>
		/// initialized is set before the checks, so the first result, including false after an
		/// exception, is cached for the process; OpenForm can later turn it to false.
		/// </summary>
		public static bool IsMediaPlayerInstalled()
		{
			if(initialized)
			{
				return playerAvailable;
			}

			initialized = true;
			playerAvailable = false;

			try
			{
				if(!PlatformSpecific.Instance.IsWindows)
				{
					return false;
				}

				if(!MediaPlayerRegCheck.IsMediaPlayerInstalled())
				{
					return false;
				}

				// Building and disposing a throwaway form proves that the form can be created.
				MediaPlayerForm tester = new MediaPlayerForm();
				tester.Dispose();

				playerAvailable = true;
			}
			catch(Exception)
			{
			}

			return playerAvailable;
		}

		public static bool Play(string url, string title)
		{
			if(!IsMediaPlayerInstalled())
			{
				return false;
			}
			try
			{
				MediaPlayerForm form = InvokeOpenForm(title);
				if(form==null)
				{
					return false;
				}
				form.Play(url, title);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		static MediaPlayerForm InvokeOpenForm(string title)
		{
			try
			{
				if(ZalraDor.forms.ZalraDorForm.Instance.IsDisposed)
				{
					return null;
				}

				// Invoke runs OpenForm on the main form's thread and returns its result as an
				// object.
				object res = ZalraDor.forms.ZalraDorForm.Instance.Invoke(new DeviceNoParam(OpenForm), new object[]{title});
				return (MediaPlayerForm)res;
			}
			catch(Exception)
			{
				return null;
			}
		}

		static MediaPlayerForm OpenForm(string file)
		{
			MediaPlayerForm player = null;

			try
			{
				player = MediaPlayerForm.Instance;
				if(player==null)
				{
					player = new MediaPlayerForm();
					player.Show();
				}
				player.SetFileInfo(file);
				return player;
			}
			catch(Exception)
			{
				// Play has already called IsMediaPlayerInstalled, so marking the player
				// unavailable here makes later calls return false without retrying.
				playerAvailable = false;
				return null;
			}
		}

		private delegate MediaPlayerForm DeviceNoParam(string param);
	}

	public static class PlayerWindows
	{
		/// <summary>
		/// Null and dangerous file types are refused up front. The order is VLC, then the media
		/// player form, then the system default for types SupportedByOther accepts; when nothing
		/// fits, StartInstallVLC may offer VLC and false is returned.
		/// </summary>
		public static bool PlayFile(string file)
		{
			if(file==null)
			{
				return false;
			}

			if(FileNameUtil.IsDangerousType(file))
			{
				return false;
			}

			// PlayFile passes false and PlayStream passes true to the same support checks.
			if(Player.SupportedByVLCPlayer(file,false))
			{
				if(OpenVLCPlayer(file,file))
				{
					return true;
				}
			}

			if(Player.SupportedByMediaPlayer(file,false))
			{
				if(OpenMediaPlayer(file, FileNameUtil.GetFilenameWithoutExtension(file)))
				{
					return true;
				}
			}

			if(Player.SupportedByOther(file))
			{
				WinUtil.OpenFile(file);
				return true;
			}

			StartInstallVLC(file);
			return false;
		}

		/// <summary>
		/// Like PlayFile, but with no fallback when VLC is missing.
		/// </summary>
		public static bool PlayFileInVLC(string file)
		{
			if(file==null)
			{
				return false;
			}

			if(FileNameUtil.IsDangerousType(file))
			{
				return false;
			}

			if(OpenVLCPlayer(file,file))
			{
				return true;
			}

			return false;
		}

		public static bool PlayStream(Article article, string newsgroup, string threadName, string threadID, string filename)
		{
			// An article that is already downloaded is played from disk instead of streamed.
			if(article.DownloadFile!=null)
			{
				return PlayFile(article.DownloadFile);
			}
			
			string name;
			bool foundStream;
			// Without a filename, the type comes from FindTypeForArticle and the subject becomes
			// the display name; foundStream stays false, so CreateURL gets no file name.
			if(filename==null)
			{
				name = article.Subject;
				filename = Player.FindTypeForArticle(article);
				if(filename==null)
				{
					return false;
				}
				foundStream = false;
			}
			else
			{
				name = FileNameUtil.GetFilenameWithoutExtension(filename);
				foundStream = true;
			}

			if(FileNameUtil.IsDangerousType(filename))
			{
				return false;
			}

			// The stream URL embeds the port of the started VideoServer.
			VideoServer.Instance.Start();
			int port = VideoServer.Instance.GetPort();

			string url = FileStreamServlet.Instance.CreateURL(article, newsgroup, threadName, threadID, port, foundStream ? filename : null, null);

			if(Player.SupportedByVLCPlayer(filename,true))
			{
				if(OpenVLCPlayer(url,filename))
				{
					return true;
				}
			}
			
			if(Player.SupportedByMediaPlayer(filename,true))
			{
				if(OpenMediaPlayer(url, name))
				{
					return true;
				}
			}

			StartInstallVLC(filename);
			return false;
		}

		public static bool MediaPlayerInstalled()
		{
			return MediaPlayerRegCheck.IsMediaPlayerInstalled();
		}

		public static bool VLCPlayerInstalled()
		{
			return VLCPlayerUtil.IsVLCInstalled();
		}

		public static bool OpenVLCPlayer(string url, string filename)
		{
			if(!VLCPlayerInstalled())
			{
				return false;
			}
			VLCPlayerUtil.LaunchVLCPlayer(url, filename);
			return true;
		}

		static bool OpenMediaPlayer(string url, string name)
		{
			try
			{
				if(!MediaPlayerInstalled())
				{
					return false;
				}
				MediaPlayerUtil.Play(url, name);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// The VLC notice is shown only when VLC is missing and the file type is one VLC could
		/// stream.
		/// </summary>
		static void StartInstallVLC(string file)
		{
			if(VLCPlayerInstalled())
			{
				return;
			}
			if(!Player.SupportedByVLCPlayer(file,true))
			{
				return;
			}
			
			InfoVLCForm.DoShow();
		}
	}
}
