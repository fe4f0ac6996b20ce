/*
 * Shows the playlist built from the given path in a table and starts the shared video server,
 * launching VLC once the server reports it has started. The form subscribes to the shared server,
 * the shared stream and its own playlist in the constructor and removes each handler in Dispose.
 * Playlist changes and file-opened events may arrive off the UI thread, so they are posted to the
 * UI thread before the table is touched. The table and the stream are given the same item list, so
 * a row index in the table is also the item's index in the stream.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using NntpApp.controls;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.video;

namespace NntpApp.forms
{
	public partial class VideoForm : Form
	{
		private string path;
		private VideoPlaylist playlist;
		private bool addedPreview = false;
		private VideoServer.StateChangedHandler myServerStateHandler = null;
		private VideoPlaylist.ChangedHandler myPlaylistChanged = null;
		private VideoStream.FileOpenedDlg myFileOpened = null;
		/// <summary>
		/// Localized strings for the title, the menu item, error messages and the table headers.
		/// </summary>
		private static XResource resources = new XResource("Play Rar Files");
		public static VideoForm Instance = null;
		
        public VideoForm(string path)
        {
			// Only one video form is kept; an earlier one is disposed and any exception from that
			// is ignored before this one takes its place.
			if (Instance != null)
			{
				try
				{
					Instance.Dispose();
				}
				catch (Exception) {}
			}
			Instance = this;
				
			this.path = path;

			InitializeComponent();

			// Init playlist
			playlist = new VideoPlaylist(path);
			VideoStream.Instance.Reset();

			// The delegate is kept in a field so Dispose can remove exactly this handler.
			myFileOpened = new VideoStream.FileOpenedDlg(FileOpened);
			VideoStream.Instance.FileOpened += myFileOpened;
			
			// The state is checked once directly and the handler is then subscribed under the
			// server lock, so a server that has already started or failed is handled immediately.
			lock (VideoServer.Instance)
			{
				VideoServer.Instance.Start();
				
				CheckStartPlayer();
				// On a server error the check closes the form, and construction stops here.
				if (this.IsDisposed)
					return;
				
				myServerStateHandler = new VideoServer.StateChangedHandler(CheckStartPlayer);
				VideoServer.Instance.StateChanged += myServerStateHandler;
			}

			// The same item list goes to the table and the stream, so double-click indexes match.
			tableFiles.Items = playlist.GetItems();

			VideoStream.Instance.SetItems(playlist.GetItems());
			
			myPlaylistChanged = new VideoPlaylist.ChangedHandler(playlist_Changed);
			lock(playlist)
				playlist.Changed += myPlaylistChanged;
			
			InitTable();
			
			this.Icon = WinUtil.MainWindow.GetIcon();

			// Localize
			this.Text = resources.Title;
			this.miLaunchPlayer.Text  = resources["miLaunchPlayer"];
			
			WinUtil.InitColors(this);
			
			this.Show();

			// Enter is paired with Leave in Dispose, and addedPreview makes sure Leave runs only
			// once.
			nntp.audio.PreviewingFiles.Instance.Enter();
			addedPreview = true;
        }

        private void	InitTable()
		{
			Table<VideoPlaylist.Item>.Column col;

			// col status
			col = tableFiles.AddColumn("status", string.Empty, 20);
			// A fixed 20-pixel icon column with no sorting, followed by the RAR part number and
			// the file name.
			col.AddImage(new Table<VideoPlaylist.Item>.GetImage(colStatus), 20);
			col.MaxWidth = 20;
			col.CanSort = false;

			// col number
			col = tableFiles.AddColumn("number", "#", 25);
			col.AddText(new Table<VideoPlaylist.Item>.GetText(colNumber));
			col.CanSort = false;

			// col filename
			col = tableFiles.AddColumn("name", "Name", 100);
			col.AddTextStyle(new Table<VideoPlaylist.Item>.GetTextStyle(colName));
			col.CanSort = false;

			tableFiles.Localize(resources);
		   // Saved column layout is loaded under the key "VideoForm".
		   tableFiles.LoadConfig("VideoForm");
		}
		
		private Image colStatus(VideoPlaylist.Item item)
		{
			// An article icon takes precedence, then downloaded, then incomplete.
			if (item.Article != null)
				return Images.Get(NntpUtil.GetArticleIcon(item.Article, true, null));
			else if (item.Exists)
				return Images.Downloaded;
			else
				return Images.Incomplete;
		}
		
		private XTextStyle colName(VideoPlaylist.Item item)
		{
			XTextStyle xstyle = new XTextStyle();
			xstyle.Text = item.Name;
			if (! item.Exists)
				xstyle.Color = XColor.DarkGray;
				
			return xstyle;
		}
		
		/// <summary>
		/// Shows a 1-based RAR part number, so Part 0 is shown as "1"; names that are not RAR
		/// parts, or that fail to parse, show "-".
		/// </summary>
		private string colNumber(VideoPlaylist.Item item)
		{
			try
			{
				nntp.rar.UnRarUtil.RarPart rpart = nntp.rar.UnRarUtil.GetPartInfo(item.Name);
				return (rpart != null ? (rpart.Part + 1).ToString() : "-");
			}
			catch (Exception)
			{
				return "-";
			}
		}
		
		/// <summary>
		/// Runs from the constructor, from server state changes and from the context menu.
		/// </summary>
		private void CheckStartPlayer()
		{
			if (this.IsDisposed)
				return;
				
			lock (VideoServer.Instance)
			{
				if (VideoServer.Instance.State == VideoServer.StateEnum.error)
				{
					ShowError(VideoServer.Instance.Error);
					Close();
				}
				else 
				if (VideoServer.Instance.State == VideoServer.StateEnum.started)
				{
                    // Once the form is visible, the launch is queued on the UI thread; during
                    // construction it runs directly.
                    if (Visible)
                    {
                        // Call this after dialog is shown (before the conditions above may be processed earlier)
                        if (!this.IsDisposed)
                            BeginInvoke(new ThreadStart(StartPlayer));
                    }
                    else
                        StartPlayer();
                }
			}
		}
		
		private void ShowError(Exception err)
		{
			if (err != null)
				MessageBox.Show(this, string.Format(resources["msgerror"], err.Message), resources["msgerror_title"],
					MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}
		
		private void StartPlayer()
		{
			string url = VideoServer.Instance.GetURL();
			if (url == null)
				return;
				
			try
			{				
				// VLC is launched only if it is installed, with Close passed as the callback.
				if (nntp.audio.PlayerWindows.VLCPlayerInstalled())
					nntp.video.VLCPlayerUtil.LaunchVLCPlayer(url, new ThreadStart(Close), ".mpg");
			}
			catch (Exception err)
			{
				ShowError(err);
				Close();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Dispose may run more than once, because Closed calls it and Close also disposes
				// the form, so each step must tolerate a repeat.
				if (addedPreview)
				{
					addedPreview = false;
					nntp.audio.PreviewingFiles.Instance.Leave();
				}

				Instance = null;

				VideoStream.Instance.FileOpened -= myFileOpened;
				
				lock (VideoServer.Instance)
				{
					if (myServerStateHandler != null)
						VideoServer.Instance.StateChanged -= myServerStateHandler;			
				}
				
				if (myPlaylistChanged != null)
				{
					lock (playlist)
						playlist.Changed -= myPlaylistChanged;
				}
					
				if (playlist != null)
					playlist.Dispose();

				VideoStream.Instance.Reset();

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void VideoForm_Closed(object sender, System.EventArgs e)
		{
			Dispose(true);
		}

		private void playlist_Changed()
		{
			if (! IsDisposed)
			{
				// Posts the update to the UI thread without waiting.
				ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(delegate() 
				{
					_playlist_Changed();
				}));
			}
		}
		
		private void _playlist_Changed()
		{
			lock (this)
			{
				try
				{
					// The form may have been disposed after the update was queued; failures during
					// the update are ignored.
					if (IsDisposed)
						return;
						
					List<VideoPlaylist.Item> items = playlist.GetItems();
					tableFiles.Items = items;
					tableFiles.Refresh();
					
					VideoStream.Instance.SetItems(items);
				}
				catch {}
			}
		}
		
		

		private void tableFiles_DoubleClickItem(object objItem, int index, string column)
		{
			lock (this)
			{
				VideoPlaylist.Item item = (VideoPlaylist.Item)objItem;
				if (item == null) return;
			
				// An item that is no longer in the current list is ignored.
				int i = tableFiles.Items.IndexOf(item);
				if (i == -1) return;
				
				VideoStream.Instance.OpenItem(i);
			}
		}
		
		private void FileOpened(VideoPlaylist.Item file)
		{
			if (!IsDisposed) 
				BeginInvoke(new VideoStream.FileOpenedDlg(_FileOpened), new object[] {file});
		}
		
		private void _FileOpened(VideoPlaylist.Item file)
		{
			lock (this)
			{
				if (IsDisposed)
					return;
					
				List<VideoPlaylist.Item> list = new List<VideoPlaylist.Item>();
				list.Add(file);
				
				// Only the file the stream has just opened is selected.
				tableFiles.SetSelection(list);
				tableFiles.Refresh();
			}
		}

		private void miLaunchPlayer_Click(object sender, EventArgs e)
		{
			// Launches the player again if the server has started.
			CheckStartPlayer();
		}
	}
}
