/*
 * Shows a video playlist window and hands its entries to a shared video stream and video server
 * for playback. The constructor replaces any earlier instance, builds the playlist for the given
 * path, starts the server and subscribes to server state, playlist changes and stream file-open
 * events; Dispose removes those subscriptions and resets the stream. Server state changes are
 * moved onto the UI thread, where an error closes the form and a started server leads to launching
 * VLC on the server URL. Playlist changes refill the table and the stream with the same item list,
 * so a row's table index is the index the stream opens on double click, and the stream's file-open
 * events select that row.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Collections.Generic;

using org.caldario.videoserver;

using NntpApp.util;
using NntpApp.nntp.config;
using NntpApp.nntp.audio;
using NntpApp.nntp.rar;
using NntpApp.nntp.server;
using NntpApp.controls;

namespace NntpApp.nntp.video {
  public class VideoForm : Form {
    private static XResource res = new XResource("NntpApp.nntp.video.VideoFormText");

    /// <summary>
    /// Holds the one open playlist window; a new form disposes the previous one, and Dispose sets
    /// this back to null.
    /// </summary>
    public static VideoForm Instance = null;

    #region State
    private string path;
    private VideoPlaylist playlist;
    /// <summary>
    /// Becomes true only after PreviewingFiles.Enter has run, so Dispose calls Leave at most once
    /// per Enter even if Dispose runs again.
    /// </summary>
    private bool mediaPlayerFiles;
    /// <summary>
    /// The handler delegates are kept so Dispose can detach exactly these instances; null means the
    /// subscription was never made.
    /// </summary>
    private VideoServer.StateChangedHandler changeHandler;
    private VideoPlaylist.ChangedHandler changedHandler;
    private VideoStream.FileOpenedDlg streamOpenedHandler;
    #endregion

    #region Controls
    private TableVideoPlaylistItem table;
    private ContextMenu contextMenu;
    private MenuItem refreshMenu;
    private System.ComponentModel.IContainer components;
    #endregion

    #region Constructors
    public VideoForm(string path) {
      mediaPlayerFiles = false;

      changeHandler = null;
      changedHandler = null;
      streamOpenedHandler = null;

      // Only one playlist window exists at a time; errors from disposing the old one are ignored
      // so the new one can still open.
      if (Instance != null) {
        try {
          Instance.Dispose();
        } catch (Exception) {
        }
      }
      Instance = this;

      this.path = path;
      InitializerComponent();

      this.playlist = new VideoPlaylist(path);

      // Reset before subscribing and filling so the shared stream does not keep items from an
      // earlier window.
      VideoStream.Instance.Reset();
      this.streamOpenedHandler = new VideoStream.FileOpenedDlg(OnFileOpened);
      VideoStream.Instance.FileOpened += streamOpenedHandler;

      // The same server lock is taken in OnVideoServerChanged and Dispose, so starting, the first
      // state check and subscribing happen as one step.
      lock (VideoServer.Instance) {
        VideoServer.Instance.Start();
        // Handles the current state at once; the form is not shown yet, so a started server
        // launches the player synchronously here, while an error state closes the form.
        OnVideoServerChanged();
        // If the error path already disposed the form, stop before subscribing or showing it.
        if (IsDisposed) {
          return;
        }
        changeHandler = new VideoServer.StateChangedHandler(OnVideoServerChanged);
        VideoServer.Instance.StateChanged += changeHandler;
      }

      // Table and stream get the playlist items so a row index in the table is the index
      // VideoStream.OpenItem expects.
      table.Items = playlist.GetItems();
      VideoStream.Instance.SetItems(playlist.GetItems());

      changedHandler = new VideoPlaylist.ChangedHandler(OnPlaylistChanged);
      lock (playlist) {
        this.playlist.Changed += changedHandler;
      }

      InitTable();
      base.Icon = NntpApp.forms.ZalraDor.AppIcon;
      Text = res.Title;
      refreshMenu.Text = res[VideoVARS.Menu_Refresh];
      WinUtil.InitColors(this);
      Show();

      // Paired with Leave in Dispose; the flag is set only after Enter returns, so a failed Enter
      // is never undone.
      PreviewingFiles.Instance.Enter();
      mediaPlayerFiles = true;
    }
    #endregion

    #region InitTable
    private void InitTable() {
      // Fixed 20-pixel icon column that cannot be sorted.
      TableVideoPlaylistItem.Column icon = table.AddColumn("", "", 20);
      icon.AddImage(Icon, 20);
      icon.MaxWidth = 20;
      icon.CanSort = false;

      TableVideoPlaylistItem.Column idx = table.AddColumn(VideoVARS.Col_Index, "", 25);
      idx.AddText(PlaylistIndex);
      idx.CanSort = false;

      TableVideoPlaylistItem.Column file = table.AddColumn(VideoVARS.Col_File, VideoVARS.Hdr_File, 100);
      file.AddTextStyle(Style);
      file.CanSort = false;

      this.table.Localize(res);
      this.table.LoadConfig(VideoVARS.Table);
    }
    /// <summary>
    /// An article icon takes precedence; otherwise the file's presence on disk picks the downloaded
    /// or incomplete image.
    /// </summary>
    private Image Icon(VideoPlaylist.Item item) {
      if (item.Article != null) {
        return Images.Get(NntpUtil.GetArticleIcon(item.Article, true, null));
      } else if (item.Exists) {
        return Images.Downloaded;
      } else {
        return Images.Incomplete;
      }
    }
    /// <summary>
    /// Missing files are drawn in dark gray.
    /// </summary>
    private XTextStyle Style(VideoPlaylist.Item item) {
      XTextStyle s = new XTextStyle();
      s.Text = item.Name;
      if (!item.Exists) {
        s.Color = XColor.DarkGray;
      }
      return s;
    }
    /// <summary>
    /// Shows the RAR part number one-based, so a Part of 0 displays "1"; names not recognised as
    /// parts show PlaylistIndex_NAN, and parse failures show PlaylistIndex_Err.
    /// </summary>
    private string PlaylistIndex(VideoPlaylist.Item item) {
      try {
        UnRarUtil.RarPart p = UnRarUtil.GetPartInfo(item.Name);
        return (p != null) ? "" + (p.Part + 1) : VideoVARS.PlaylistIndex_NAN;
      } catch (Exception) {
        return VideoVARS.PlaylistIndex_Err;
      }
    }
    #endregion

    #region OnVideoServerChanged
    /// <summary>
    /// May be raised on a server thread, so it reposts itself to the UI thread and returns; the
    /// disposal check comes first because BeginInvoke needs a live window handle.
    /// </summary>
    private void OnVideoServerChanged() {
      if (IsDisposed) {
        return;
      }
      if (InvokeRequired) {
        BeginInvoke(new ThreadStart(OnVideoServerChanged));
        return;
      }
      lock (VideoServer.Instance) {
        if (VideoServer.Instance.State == VideoServer.StateEnum.Error) {
          OnError(VideoServer.Instance.Error);
          Close();
        } else if (VideoServer.Instance.State == VideoServer.StateEnum.Started) {
          // Once the form is visible, launching is deferred through BeginInvoke so it runs after
          // this handler; before Show, during the constructor, OnRun is called directly.
          if (Visible) {
            if (!IsDisposed) {
              BeginInvoke(new ThreadStart(OnRun));
            }
          } else {
            OnRun();
          }
        }
      }
    }
    /// <summary>
    /// A null exception shows nothing.
    /// </summary>
    private void OnError(Exception e) {
      if (e != null) {
        MessageBox.Show(this, string.Format(res[VideoVARS.Err_ServerFailed], e.Message), res[VideoVARS.Err_Title], MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
      }
    }
    /// <summary>
    /// No URL means nothing is launched. The player starts only when VLC is installed, with Close
    /// passed as its callback; any failure shows the message and closes the form.
    /// </summary>
    private void OnRun() {
      string url = VideoServer.Instance.GetURL();
      if (url == null) {
        return;
      }
      try {
        if (PlayerWindows.VLCPlayerInstalled()) {
          VLCPlayerUtil.LaunchVLCPlayer(url, new ThreadStart(Close), VideoVARS.PlayerTitle);
        }
      } catch (Exception e) {
        OnError(e);
        Close();
      }
    }
    #endregion

    #region Dispose, InitializerComponent
    /// <summary>
    /// Undoes the constructor's registrations: leaves preview mode, clears Instance, detaches the
    /// three handlers, disposes the playlist and resets the shared stream.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (mediaPlayerFiles) {
          mediaPlayerFiles = false;
          PreviewingFiles.Instance.Leave();
        }
        Instance = null;
        VideoStream.Instance.FileOpened -= streamOpenedHandler;
        lock (VideoServer.Instance) {
          if (changeHandler != null) {
            VideoServer.Instance.StateChanged -= changeHandler;
          }
        }
        if (changedHandler != null) {
          lock (playlist) {
            playlist.Changed -= changedHandler;
          }
        }
        if (playlist != null) {
          playlist.Dispose();
        }
        VideoStream.Instance.Reset();
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializerComponent() {
      components = new System.ComponentModel.Container();
      table = new TableVideoPlaylistItem();
      contextMenu = new ContextMenu();
      refreshMenu = new MenuItem();
      this.SuspendLayout();
      //
      // table
      //
      this.table.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
      this.table.BackColor = System.Drawing.SystemColors.Control;
      this.table.CanChangeSelection = false;
      this.table.ContextMenu = this.contextMenu;
      this.table.HeaderHeight = 18;
      this.table.ItemHeight = 16;
      this.table.Location = new System.Drawing.Point(0, 0);
      this.table.Name = "table";
      this.table.ScrollBarAlwaysVisible = false;
      this.table.SelectionMode = SelectionMode.One;
      this.table.Size = new System.Drawing.Size(280, 244);
      this.table.TabIndex = 0;
      this.table.DoubleClickItem += new Table<VideoPlaylist.Item>.ClickItemHandler(OnDoubleClickItem);
      //
      // contextMenu
      //
      this.contextMenu.MenuItems.AddRange(new MenuItem[] {this.refreshMenu});
      this.contextMenu.RightToLeft = RightToLeft.No;
      //
      // refreshMenu
      //
      this.refreshMenu.Index = 0;
      this.refreshMenu.Text = "Reload";
      this.refreshMenu.Click += new System.EventHandler(this.OnRefreshClick);
      //
      // VideoForm
      //
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(280, 246);
      this.Controls.Add(this.table);
      this.ImeMode = ImeMode.NoControl;
      this.MaximizeBox = false;
      this.Name = "VideoForm";
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "Video Playlist";
      this.Closed += new System.EventHandler(this.OnClosed);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Closing the window disposes it, which runs all the cleanup above.
    /// </summary>
    private void OnClosed(object o, EventArgs a) {
      Dispose(true);
    }
    #endregion

    #region OnPlaylistChanged   
    /// <summary>
    /// Playlist events can arrive on another thread, so the refresh is queued on the UI thread
    /// without waiting.
    /// </summary>
    private void OnPlaylistChanged() {
      if (!IsDisposed) {
        ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(OnPlaylistRefresh));
      }
    }
    /// <summary>
    /// Rechecks disposal under the lock because the queued call can run after the form closed. The
    /// same list goes to table and stream to keep indices aligned, and exceptions are swallowed so
    /// a failed refresh leaves the previous items shown.
    /// </summary>
    private void RefreshPlaylist() {
      lock (this) {
        try {
          if (IsDisposed) {
            return;
          }
          List<VideoPlaylist.Item> items = playlist.GetItems();
          table.Items = items;          
          table.Refresh();
          VideoStream.Instance.SetItems(items);
        } catch {
        }
      }
    }
    #endregion

    #region OnDoubleClickItem   
    /// <summary>
    /// Maps the clicked item to its row index; an item no longer in the table, index -1, is
    /// ignored.
    /// </summary>
    private void OnDoubleClickItem(object o, int col, string url) {
      lock (this) {
        VideoPlaylist.Item item = (VideoPlaylist.Item) o;
        if (item == null) {
          return;
        }
        int index = table.Items.IndexOf(item);
        if (index == -1) {
          return;
        }
        VideoStream.Instance.OpenItem(index);
      }
    }

    /// <summary>
    /// Raised by the shared stream, possibly off the UI thread; the work is posted to the UI
    /// thread, and InvokeFileOpened checks disposal again because the form may close before it
    /// runs.
    /// </summary>
    private void OnFileOpened(VideoPlaylist.Item item) {
      if (IsDisposed) {
        return;
      }
      BeginInvoke(new VideoStream.FileOpenedDlg(InvokeFileOpened), new object[] { item });
    }
    /// <summary>
    /// Selects the row of the opened item and redraws the table.
    /// </summary>
    private void InvokeFileOpened(VideoPlaylist.Item item) {
      lock (this) {
        if (IsDisposed) {
          return;
        }
        List<VideoPlaylist.Item> items = new List<VideoPlaylist.Item>();
        items.Add(item);
        table.SetSelection(items);
        table.Refresh();
      }
    }
    #endregion

    #region Menu handling
    /// <summary>
    /// Reruns the server state handling, which launches the player again when the server is
    /// started.
    /// </summary>
    private void OnRefreshClick(object sender, EventArgs args) {
      OnVideoServerChanged();
    }
    #endregion

    #region ThreadUtilWindows Tasks
    private void OnPlaylistRefresh() {
      RefreshPlaylist();
    }
    #endregion

  }
}
