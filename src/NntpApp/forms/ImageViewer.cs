using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	public class ImageViewer : Form, IImageViewer
	{
		public delegate void FullscreenListener(bool isFullscreen);
		public event FullscreenListener FullscreenModeChanged;

		private delegate void OpenImageDlg(String path, String title, int idxCurrent, int idxTotal);

		private static XResource resources = new XResource(/*NEZ*/"Image Viewer");

		public ImageViewerList ImageList
		{
			get
			{
				return imageList;
			}
		}

		ImageViewerList imageList;
		bool IsFullScreen = false;
		bool         IsSlideshow = false;
		bool         SlideshowContinue = false;
		MouseButtons LastClickButton = MouseButtons.Left;

		/// <summary>
		/// Background worker that moves to the next picture once the previous one has opened and
		/// the configured wait has passed. It shares the form's monitor with the UI thread for all
		/// slideshow flags.
		/// </summary>
		private class SlideshowThread
		{
			ImageViewer frm;
			volatile bool cancel = false;

			public SlideshowThread(ImageViewer frm)
			{
				this.frm = frm;
				ThreadUtil.StartThread(/*NEZ*/"Slideshow", new ThreadStart(Run));
			}

			public void Cancel()
			{
				// The thread waits on the form's monitor, so the flag is set under the same lock
				// and the sleeper is pulsed to wake and see it at once.
				lock(frm)
				{
					cancel = true;
					System.Threading.Monitor.PulseAll(frm);
				}
			}

			private void Run()
			{
				try
				{
					while (true)
					{
						bool sendNext = false;
						lock(frm)
						{
							if (cancel)
								break;
							// While the slideshow is paused or switched off, the thread sleeps
							// until a pulse on the form instead of spinning.
							if (frm.SlideshowContinue == false || frm.IsSlideshow == false)
							{
								System.Threading.Monitor.Wait(frm);
								continue;
							}
							/* Wait until can Next */
							if (frm.SlideshowLastImage != DateTime.MinValue)
							{
								int t = (int)(DateTime.Now - frm.SlideshowLastImage).TotalMilliseconds;
								t = AppConfig.Instance.GetSlideshowWaitTime() - t;
								// A remainder of 50 ms or less is not worth a wait; the next
								// picture is sent at once.
								if (t > 50)
								{
									// Sleeps only for what is left of the configured wait since
									// the last picture opened. With a 5000 ms wait and 1200 ms
									// already gone, t is 3800. Cancel and ImageList_OnOpen pulse
									// the form, so the wait can end early.
									System.Threading.Monitor.Wait(frm, t);			
								}
							}

							if (frm.SlideshowContinue == false || cancel)
								continue;

							// SlideshowContinue is cleared before the next picture is requested.
							// Only ImageList_OnOpen sets it again, so a picture that is still
							// loading is never skipped past.
							sendNext = (!cancel && frm.SlideshowContinue && frm.IsSlideshow);
							if (sendNext)
								frm.SlideshowContinue = false;
						}

						// Navigation runs outside the lock and is posted to the main window's
						// thread, because the form and image list are touched there.
						if (sendNext)
						{
							if (frm.ImageList.IsNext())
							{
								try
								{
									WinUtil.MainWindow.GetControl().BeginInvoke(new ThreadStart(frm.GoNextContinueSlideshow));
								}
								catch{}
							}
							else
							{
								// At the end of the list the slideshow stops and fullscreen is
								// left.
								try
								{
									WinUtil.MainWindow.GetControl().BeginInvoke(new ThreadStart(frm.CancelSlideshow));
								}
								catch{}
								try
								{
									WinUtil.MainWindow.GetControl().BeginInvoke(new ThreadStart(frm.CancelFullscreen));
								}
								catch{}
							}	
						}				
					} 
				}
				catch (Exception e)
				{
					AppLog.Log("Slideshow", e);
				}
			}			
		}

		private SlideshowThread SlideshowThreadInst = null;

		public void Clear()
		{
			CancelSlideshow();
			imageList.Clear();
			CreateEmptyImageViewerList();
		}

		private void CreateEmptyImageViewerList()
		{
			imageList = new ImageViewerList();
			ImageList.OnOpen += new ImageViewerList.OpenDlg(ImageList_OnOpen);
			ImageList.OnWait += new ImageViewerList.WaitDlg(ImageList_OnWait);
		}

		int currentIdx;
		int currentIdxTotal;

		public ImageViewer()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			locator = new FormMemorySizeAndPosition(this, /*NEZ*/"window.imageviewer");

			pictureBoxProgress.Image = Images.Progress;
			this.topPanel.BackgroundImage = (Image)PlatformSpecificNntpApp.Instance.GetObjectFromResource(this.GetType(), "topPanel.BackgroundImage");
			this.Icon = WinUtil.MainWindow.GetIcon();

			miFullscreen.Text = resources/*NEZ*/["miFullscreen"];
			miDelete.Text = resources/*NEZ*/["miDelete"];
			miClose.Text = resources/*NEZ*/["miClose"];

			InitToolbar();

			CreateEmptyImageViewerList();
			UpdatePreviousNextEnabled();

			locator.RestoreSizeAndPosition();
			bool fs = AppConfig.Instance.GetImageFullscreen();
			if (fs)
				ToggleFullscreen();

			WinUtil.InitColors(this);
		}

		XToolbarItem bPrevious;
		XToolbarItem bNext;
		XToolbarItem bFullscreen;
		XToolbarItem bSlideshow;

		private void InitToolbar()
		{
			toolbar.ItemSpacing = 5;
			toolbar.BoundsSpacing = 1;

			bPrevious = toolbar.AddItem("bPrevious", resources, resources["bPrevious"], Images.ArrowLeftGreen, new EventHandler(CmdPrevious));
			bNext = toolbar.AddItem("bNext", resources, resources["bNext"], Images.ArrowRightGreen, new EventHandler(CmdNext));
			bNext.Style = XToolbarStyle.ImageRight;
			bFullscreen = toolbar.AddItem("bFullscreen", resources, resources["bFullscreen"], Images.Window, new EventHandler(CmdFullscreen));
			bFullscreen.BeginGroup = true;
			bSlideshow = toolbar.AddItem("bSlideshow", resources, resources["bSlideshow"], Images.Image, new EventHandler(CmdSlideshow));
		}

		private void ImageList_OnOpen(string path, int idxCurrent, int idxTotal)
		{
			// The list may call back from another thread; the work is posted to the main window's
			// thread.
			ThreadUtilWindows.RunInMainThreadNoWait(WinUtil.MainWindow.GetControl(), new ThreadStart(delegate()
			{
				currentIdx = idxCurrent;
				currentIdxTotal = idxTotal;

				lock(this)
				{
					// A null path counts as an open for waking the slideshow, but it does not
					// restart the wait timer.
					if (path != null)
						SlideshowLastImage = DateTime.Now;

					// This marks the picture as shown, which lets the slideshow thread go on to
					// the next one.
					SlideshowContinue = true;
					System.Threading.Monitor.PulseAll(this);
				}

				WinUtil.SetBusy(this, false);
				pictureBoxProgress.Visible = false;
				OpenImage(path, null, idxCurrent, idxTotal);
			}));
		}

		private void ImageList_OnWait(int idxCurrent, int idxTotal)
		{
			ThreadUtilWindows.RunInMainThreadNoWait(WinUtil.MainWindow.GetControl(), new ThreadStart(delegate()
			{
				if (this.IsDisposed)
					return;
				if (this.Visible == false)
					return;

				WinUtil.SetBusy(this, true);

				pictureBoxProgress.Visible = true;
				string extraForWaitInfo = String.Empty;
				// The index is shown only for lists of more than one picture with a valid index,
				// for example "3/10".
				if (idxTotal > 1 && idxCurrent >= 1)
					extraForWaitInfo = idxCurrent + "/" + idxTotal;
				labelInfo.Text = extraForWaitInfo;
			}));
		}


		public void OpenImage(string path, string title)
		{
			OpenImage(path, title, 1, 1);
		}

		public void OpenImage(string path, string title, int idxCurrent, int idxTotal)
		{
			string oldPath = currentPath;
			try
			{
				currentPath = path;
				// Files that are not picture types are not loaded, but the window is still shown.
				// A load error is logged and the previous path kept.
				if (FileTypeIdentifier.IsImageType(FileTypeIdentifier.GetFileType(path)))
				{
					Image i = Image.FromFile(path);
					try
					{
						// If the hand-off fails, the loaded image is disposed here because nothing
						// else owns it.
						OpenImage(i, title, idxCurrent, idxTotal);
					}
					catch
					{
						try
						{
							i.Dispose();
						}
						catch{}
					}
				}					
			}
			catch (Exception x)
			{
				currentPath = oldPath;
				AppLog.Log("ImageViewer.OpenImage", x);
			}

			try
			{
				if (Visible == false)
					this.Show();
			}
			catch {}
		}

		bool formLoaded = false;
		ThreadStart delayedOpen = null;
        FormMemorySizeAndPosition locator;

		/// <summary>
		/// Opens the picture.
		/// </summary>
		/// <param name="img">The img.</param>
		/// <param name="title">The title of the image.</param>
		public void OpenImage(System.Drawing.Image img, string title, int idxCurrent, int idxTotal)
		{
			// Before Load has run, layout sizes are not yet fixed, so only the latest request is
			// kept and replayed from ImageViewer_Load. Any earlier pending request is replaced.
			if (formLoaded == false)
			{
				delayedOpen = delegate
				{
					OpenImageInternal(img, title, idxCurrent, idxTotal);
				};
				return;
			}

			OpenImageInternal(img, title, idxCurrent, idxTotal);
		}


		private void OpenImageInternal(System.Drawing.Image img, string title, int idxCurrent, int idxTotal)
		{

			AppLog.Trace("image", "OpenImageInternal: " + Environment.StackTrace);
			// The old image is swapped out first and then disposed, so the picture box never holds
			// a disposed image.
			Image old = pictureBox.Image;
			pictureBox.Image = img;
			if (old != null)
			{
				try
				{
					old.Dispose();
				}
				catch
				{
				}
			}

			if (IsFullScreen)
				this.closeButton.Visible = true;
			else
				this.closeButton.Visible = false;

			this.SuspendLayout();
			LayoutPictureBox();
			// int.MinValue appears to leave that dimension of the bounds unchanged.
			WinUtil.SetBounds(topPanel, 0, 0, this.Width, int.MinValue);
			WinUtil.SetBounds(hDividerControl, 0, int.MinValue, this.Width, int.MinValue);
			this.ResumeLayout();

			if (title == null)
				title = FileNameUtil.GetFilenameWithoutFolder( currentPath );

			this.Text = title;
			string extraForInfo = title;
			if (idxTotal > 1 && idxCurrent >= 1)
				extraForInfo = idxCurrent + "/" + idxTotal + " - "+extraForInfo;

			labelInfo.Text = extraForInfo;

			UpdatePreviousNextEnabled();

			if (this.Visible == false)
				this.Show();
		}

		double widthToHeight;

		private void LayoutPictureBox()
		{
			AppLog.Trace("imageviewer", "LayoutPicturebox");
			Image image = pictureBox.Image;
			if (image == null)
				return;

			// A height of zero or less is treated as 1 so the ratio never divides by zero.
			widthToHeight = (double)image.Width / (image.Height <= 0 ? 1 : image.Height); 

			int totalWidth;
			int totalHeight;

			totalWidth = ClientSize.Width;
			totalHeight = ClientSize.Height;

			if (IsFullScreen == false)
				totalHeight -= this.topPanel.Height + 2;

			int minX = totalWidth / 2;
			int minY = IsFullScreen ? 0 : this.topPanel.Height + 2;

			int midX = (totalHeight) / 2 + minY;

			int w = image.Width;
			int h = image.Height;

			// The picture first fills the full width, then shrinks to fit the height. For an
			// 800x600 picture in a 1000x500 area, the width step gives 1000x750; that is too tall,
			// so it becomes 666x500.
			w = totalWidth;
			h = (int)(totalWidth / widthToHeight);

			if (w > totalWidth)
			{
				w = totalWidth;
				h = (int)(totalWidth / widthToHeight);
			}
				
			if (h > totalHeight)
			{
				h = totalHeight;
				w = (int)(totalHeight * widthToHeight);
			}
				
			this.SuspendLayout();
			this.pictureBox.SuspendLayout();
			AppLog.Log("new size is "+w+", "+h);
#if WXWIDGETS
			this.pictureBox.WxWidgetsControl.ClientSize = new Size(w, h);
#else
			this.pictureBox.ClientSize = new Size(w, h);
#endif
			// The picture is centred on both axes but never placed above the top panel area.
			this.pictureBox.Location = new Point(minX - this.pictureBox.Width / 2, Math.Max(this.topPanel.Location.Y + minY, midX - this.pictureBox.Height / 2));
			this.pictureBox.ResumeLayout();
			this.ResumeLayout();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.hideTopPanelTimer.Stop();

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageViewer));
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.hideTopPanelTimer = new System.Windows.Forms.Timer();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.miFullscreen = new System.Windows.Forms.MenuItem();
			this.miDelete = new System.Windows.Forms.MenuItem();
			this.miClose = new System.Windows.Forms.MenuItem();
			this.labelInfo = new System.Windows.Forms.Label();
			this.pictureBoxProgress = new System.Windows.Forms.PictureBox();
			this.closeButton = new NntpApp.controls.CloseButton();
			this.topPanel = new System.Windows.Forms.Panel();
			this.toolbar = new NntpApp.controls.XToolbar();
			this.hDividerControl = new NntpApp.controls.HDividerControl2();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxProgress)).BeginInit();
			this.topPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox
			// 
			this.pictureBox.BackColor = System.Drawing.Color.Black;
			this.pictureBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pictureBox.Location = new System.Drawing.Point(0, 24);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(680, 368);
			this.pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox.TabIndex = 0;
			this.pictureBox.TabStop = false;
			this.pictureBox.DoubleClick += new System.EventHandler(this.pictureBox_DoubleClick);
			this.pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				this.miFullscreen,
																				this.miDelete,
																				this.miClose});
			this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
			// 
			// miFullscreen
			// 
			this.miFullscreen.Index = 0;
			this.miFullscreen.Text = "Vollbild Modus";
			this.miFullscreen.Click += new System.EventHandler(this.miFullscreen_Click);
			// 
			// miDelete
			// 
			this.miDelete.Index = 1;
			this.miDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.miDelete.Text = "Bild löschen";
			this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
			// 
			// miClose
			// 
			this.miClose.Index = 2;
			this.miClose.Text = "Fenster schließen";
			this.miClose.Click += new System.EventHandler(this.miClose_Click);
			// 
			// labelInfo
			// 
			this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelInfo.BackColor = System.Drawing.Color.Transparent;
			this.labelInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelInfo.Location = new System.Drawing.Point(336, 0);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(818, 21);
			this.labelInfo.TabIndex = 5;
			this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelInfo.UseMnemonic = false;
			this.labelInfo.DoubleClick += new System.EventHandler(this.labelInfo_DoubleClick);
			// 
			// pictureBoxProgress
			// 
			this.pictureBoxProgress.BackColor = System.Drawing.Color.Transparent;
			this.pictureBoxProgress.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pictureBoxProgress.Location = new System.Drawing.Point(308, 4);
			this.pictureBoxProgress.Name = "pictureBoxProgress";
			this.pictureBoxProgress.Size = new System.Drawing.Size(20, 18);
			this.pictureBoxProgress.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBoxProgress.TabIndex = 6;
			this.pictureBoxProgress.TabStop = false;
			this.pictureBoxProgress.Visible = false;
			// 
			// closeButton
			// 
			this.closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.closeButton.BackColor = System.Drawing.SystemColors.Control;
			this.closeButton.Location = new System.Drawing.Point(585, 4);
			this.closeButton.Name = "closeButton";
			this.closeButton.Size = new System.Drawing.Size(16, 16);
			this.closeButton.TabIndex = 7;
			this.closeButton.Visible = false;
			this.closeButton.ButtonClicked += new System.EventHandler(this.closeButton_ButtonClicked);
			this.closeButton.KeyDown += new System.Windows.Forms.KeyEventHandler(this.closeButton_KeyDown);
			// 
			// topPanel
			// 
			this.topPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.topPanel.BackColor = System.Drawing.SystemColors.Control;
			this.topPanel.Controls.Add(this.closeButton);
			this.topPanel.Controls.Add(this.pictureBoxProgress);
			this.topPanel.Controls.Add(this.labelInfo);
			this.topPanel.Controls.Add(this.toolbar);
			this.topPanel.Location = new System.Drawing.Point(0, 0);
			this.topPanel.Name = "topPanel";
			this.topPanel.Size = new System.Drawing.Size(602, 24);
			this.topPanel.TabIndex = 8;
			this.topPanel.DoubleClick += new System.EventHandler(this.topPanel_DoubleClick);
			// 
			// toolbar
			// 
			this.toolbar.BackColor = System.Drawing.Color.Transparent;
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.toolbar.ItemSpacing = 10;
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.MarginBottom = 5;
			this.toolbar.MarginLeft = 10;
			this.toolbar.MarginRight = 5;
			this.toolbar.MarginTop = 3;
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(301, 24);
			this.toolbar.TabIndex = 10;
			this.toolbar.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolbar_KeyDown);
			// 
			// hDividerControl
			// 
			this.hDividerControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.hDividerControl.Enabled = false;
			this.hDividerControl.Location = new System.Drawing.Point(0, 23);
			this.hDividerControl.Name = "hDividerControl";
			this.hDividerControl.Size = new System.Drawing.Size(608, 2);
			this.hDividerControl.TabIndex = 9;
			// 
			// hideTopPanelTimer
			// 
#if WXWIDGETS
			this.hideTopPanelTimer.Name = "hideTopPanelTimer";
#endif
			this.hideTopPanelTimer.Interval = 200;
			this.hideTopPanelTimer.Tick += new System.EventHandler(delegate(object sender, System.EventArgs args)
			{
				if (IsDisposed)
					return;

				var p = Cursor.Position;
				if (!p.Equals(lastPt))
				{
					lastPt = p;
					lastMove = DateTime.Now;
#if WXWIDGETS
					if (!topPanel.WxWidgetsControl.IsShown)
					{
						topPanel.WxWidgetsControl.ShowWithEffect(wx.ShowEffect.SHOW_EFFECT_BLEND, 500);
					}
#else
					topPanel.Visible = true;
#endif
					hDividerControl.Visible = true;
				}
				else if ((DateTime.Now - lastMove).TotalMilliseconds > 3000 && IsFullScreen)
				{
					if (!topPanel.ClientRectangle.Contains(topPanel.PointToClient(p)))
					{
#if WXWIDGETS
						if (topPanel.WxWidgetsControl.IsShown)
						{
							topPanel.WxWidgetsControl.HideWithEffect(wx.ShowEffect.SHOW_EFFECT_BLEND, 500);
						}
#else
						topPanel.Visible = false;
#endif
						hDividerControl.Visible = false;
					}
				}
			});
			// 
			// ImageViewer
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(602, 376);
			this.ContextMenu = this.contextMenu;
			this.Controls.Add(this.hDividerControl);
			this.Controls.Add(this.pictureBox);
			this.Controls.Add(this.topPanel);
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
#if WXWIDGETS
			this.FormMaximizeMethod = System.Windows.Forms.FormMaximizeMethod.WxWindowMaxMethod;
#endif
			this.Name = "ImageViewer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Load += new System.EventHandler(this.ImageViewer_Load);
			this.Closed += new System.EventHandler(this.ImageViewer_Closed);
			this.DoubleClick += new System.EventHandler(this.ImageViewer_DoubleClick);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ImageViewer_MouseDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ImageViewer_Closing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImageViewer_KeyDown);
			this.Resize += new System.EventHandler(delegate(object send, System.EventArgs ee)
			{
				LayoutPictureBox();
			});
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxProgress)).EndInit();
			this.topPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		private System.Windows.Forms.Timer hideTopPanelTimer;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem miFullscreen;
		private System.Windows.Forms.MenuItem miClose;
		private System.Windows.Forms.Label labelInfo;
		Point lastPt = new Point(-1, -1);
		DateTime lastMove = DateTime.MinValue;
		private System.Windows.Forms.PictureBox pictureBoxProgress;

		#region IImageViewer Members

		bool IImageViewer.IsDisposed
		{
			get
			{
				return this.IsDisposed;
			}
		}

		void IImageViewer.Show()
		{
			this.Show();
		}

		void IImageViewer.BringToFront()
		{
			this.BringToFront();
		}

		public void UnMinimizeWindow()
		{
			if (this.WindowState == FormWindowState.Minimized)
			{
				this.WindowState = FormWindowState.Normal;
			}
		}

		#endregion

		private NntpApp.controls.CloseButton closeButton;
		private System.Windows.Forms.Panel topPanel;
		private NntpApp.controls.HDividerControl2 hDividerControl;
		private NntpApp.controls.XToolbar toolbar;
		private System.Windows.Forms.MenuItem miDelete;
		private string currentPath = String.Empty;


		private void pictureBox_DoubleClick(object sender, System.EventArgs e)
		{
			if (LastClickButton == MouseButtons.Left)
				this.Close();
		}

		private void ImageViewer_Closed(object sender, System.EventArgs e)
		{
			this.Dispose(true);
		}


		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Up)
			{
				GoPrevious();
				return true;
			}
			else if (keyData == Keys.Down)
			{
				GoNext();
				return true;
			}
			// Ignore plain modifier keys
			else if (keyData == Keys.Shift || keyData == Keys.Control || keyData == Keys.Alt)
				return true;
			else if (keyData == Keys.Left)
			{
				GoPrevious();
				return true;
			}
			else if (keyData == Keys.Right)
			{
				GoNext();
				return true;
			}
			else if (keyData == Keys.Escape)
			{
				this.Close();
				return true;
			}

			return base.ProcessDialogKey(keyData);
		}

		private void ImageViewer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			AppLog.Trace("imageviewer", "keydown: " + e.KeyCode);
			if (e.KeyCode == Keys.Prior || e.KeyCode == Keys.Up || e.KeyCode == Keys.Left)
			{
				e.Handled = true;
				GoPrevious();
			}
			else if (e.KeyCode == Keys.Next || e.KeyCode == Keys.Down || e.KeyCode == Keys.Right)
			{
				e.Handled = true;
				GoNext();
			}
			else if (e.KeyCode == Keys.Home)
			{
				e.Handled = true;
				GoStart();
			}
			else if (e.KeyCode == Keys.End)
			{
				e.Handled = true;
				GoEnd();
			}
			else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.F11 || e.KeyCode == Keys.Space || e.KeyCode == Keys.F)
			{
				e.Handled = true;
				ToggleFullscreen();
			}
			else if (e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				CancelSlideshow();
				this.Close();
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (e.Delta > 0)
				GoPrevious();

			if (e.Delta < 0)
				GoNext();
		}

		private void GoPrevious()
		{
			GoPrevious(true);
		}

		/// <summary>
		/// With Ctrl, Shift or Alt held, navigation jumps by series instead of by single picture.
		/// </summary>
		private void GoPrevious(bool checkModifiers)
		{
			imageList.PreloadingStart();
			CancelSlideshow();
			if (!imageList.IsPrevious())
				WinUtil.PlayPingSound();

			if (checkModifiers && IsModifierKeyPressed())
				imageList.NavigatePreviousSeries();
			else
				imageList.NavigatePrevious();

			this.UpdatePreviousNextEnabled();
		}

		bool IsModifierKeyPressed()
		{
			var modifiers = Control.ModifierKeys;
			return ((modifiers & Keys.Control) != 0) 
				|| ((modifiers & Keys.Shift) != 0) 
				|| ((modifiers & Keys.Alt) != 0);
		}

		private void GoNextContinueSlideshow()
		{
			GoNext(true, false);
		}

		private void GoNext()
		{
			GoNext(false, true);
		}

		/// <summary>
		/// Slideshow advances pass continueSlideshow so they do not cancel the running show, and
		/// they skip the modifier check so a held key does not turn a step into a series jump.
		/// </summary>
		private void GoNext(bool continueSlideshow, bool checkModifiers)
		{
			imageList.PreloadingStart();
			if (!continueSlideshow)
				CancelSlideshow();
			if (!imageList.IsNext())
				WinUtil.PlayPingSound();

			if (checkModifiers && IsModifierKeyPressed())
				imageList.NavigateNextSeries();
			else
				imageList.NavigateNext();

			this.UpdatePreviousNextEnabled();
		}

		private void GoStart()
		{
			imageList.PreloadingStart();
			CancelSlideshow();
			imageList.NavigateStart();
			this.UpdatePreviousNextEnabled();
		}

		private void GoEnd()
		{
			imageList.PreloadingStart();
			CancelSlideshow();
			imageList.NavigateEnd();
			this.UpdatePreviousNextEnabled();
		}

		private void CancelFullscreen()
		{
			if (IsFullScreen)
				ToggleFullscreen();
		}

		private void ToggleFullscreen()
		{
			/* The top panel may have been hidden by the auto-hide timer. */
			this.topPanel.Visible = true;
			this.hDividerControl.Visible = true;
			if (IsFullScreen)
			{
				IsFullScreen = false;
				this.FormBorderStyle = FormBorderStyle.Sizable;
				this.WindowState = FormWindowState.Normal;
				this.pictureBox.Dock = System.Windows.Forms.DockStyle.None;
			}
			else
			{
				IsFullScreen = true;
				this.FormBorderStyle = FormBorderStyle.None;
				this.WindowState = FormWindowState.Maximized;
				this.pictureBox.Dock = System.Windows.Forms.DockStyle.None;
			}
			bFullscreen.Checked = IsFullScreen;
			AppConfig.Instance.SetImageFullscreen(IsFullScreen);

			// The same picture is reopened to lay it out again for the new window size and
			// close-button state.
			OpenImage(currentPath, null, currentIdx, currentIdxTotal);

			if (FullscreenModeChanged != null)
				FullscreenModeChanged(IsFullScreen);
		}

		private void miFullscreen_Click(object sender, System.EventArgs e)
		{
			ToggleFullscreen();
		}

		private void miClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void contextMenu_Popup(object sender, System.EventArgs e)
		{
			miFullscreen.Checked = IsFullScreen;
		}

		private void miDelete_Click(object sender, System.EventArgs e)
		{
			DeleteImage();

		}

		private void DeleteImage()
		{
			if (MessageBox.Show(this, resources["msgbox_delete"], resources["msgbox_delete_title"], MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) 
				return;

			if (StringUtil.IsNotEmpty(currentPath))
			{
				// The viewer moves on before the file is removed from the list and deleted, so the
				// picture box no longer holds the file. The window closes if there was nothing
				// after it.
				string oldName = currentPath;
				bool hasNext = imageList.IsNext();
				GoNext();

				if (!hasNext)
					Close();

				imageList.RemoveFile(oldName);

				FileUtil.DeleteRecycleBin(oldName);
			}
		}

		private void pictureBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{   
			LastClickButton = e.Button;
			if (e.Button == MouseButtons.Middle)
				this.Close();
			else if (e.Button == MouseButtons.XButton1)
				GoNext();
			else if (e.Button == MouseButtons.XButton2)
				GoPrevious();
		}

		public void StartSlideshow()
		{
			ToggleSlideshow(true);
			// The first transition waits for the first picture to report an open, not just for the
			// timer.
			this.SlideshowContinue = false;
			imageList.NavigateFirstMissingFile();
			imageList.OpenSelected();
		}

		private void CmdPrevious(object sender, System.EventArgs e)
		{
			GoPrevious();
		}

		private void CmdNext(object sender, System.EventArgs e)
		{
			GoNext();
		}

		private void CmdFullscreen(object sender, System.EventArgs e)
		{
			ToggleFullscreen();
		}

		private void CmdSlideshow(object sender, System.EventArgs e)
		{
			ToggleSlideshow(true);
		}

		/* In the main form when the image list has changed. */
		public void UpdatePreviousNextEnabled()
		{
			bPrevious.Enabled = imageList.IsPrevious();
			bNext.Enabled = imageList.IsNext();
			toolbar.Invalidate();
		}

		/* Slideshow related functions */

		private void ToggleSlideshow(bool waitFirstImage)
		{
			// This call both starts and stops the slideshow. The thread is created once per run
			// and cancelled and dropped on stop.
			this.IsSlideshow = !IsSlideshow;
			bSlideshow.Checked = IsSlideshow;
			if (IsSlideshow)
			{
				imageList.PreloadingStart();

				lock(this)
				{
					// With waitFirstImage, the full wait runs before the first advance. With
					// MinValue, the thread advances at once.
					if (waitFirstImage)
						SlideshowLastImage = DateTime.Now;
					else
						SlideshowLastImage = DateTime.MinValue;
					SlideshowContinue = true;	

					if (SlideshowThreadInst == null)
						SlideshowThreadInst = new SlideshowThread(this);

					// A slideshow started on the last picture begins again from the start.
					if (!imageList.IsNext())
						imageList.NavigateStart();

					System.Threading.Monitor.PulseAll(this);
				}
			}
			else
			{
				if (SlideshowThreadInst != null)
				{
					SlideshowThreadInst.Cancel();
					SlideshowThreadInst = null;
				}
			}
		}

		public void CancelSlideshow()
		{
			if (IsSlideshow)
				ToggleSlideshow(false);
		}

		private DateTime SlideshowLastImage = DateTime.Now;


		private void ImageViewer_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{   
			LastClickButton = e.Button;
			if (e.Button == MouseButtons.Middle)
				this.Close();
			else if (e.Button == MouseButtons.XButton1)
				GoNext();
			else if (e.Button == MouseButtons.XButton2)
				GoPrevious();
		}

		private void barTopDockSite_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			LastClickButton = e.Button;
			if (e.Button == MouseButtons.Middle)
				this.Close();
			else if (e.Button == MouseButtons.XButton1)
				GoNext();
			else if (e.Button == MouseButtons.XButton2)
				GoPrevious();
		}

		private void closeButton_ButtonClicked(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void barTopDockSite_DoubleClick(object sender, System.EventArgs e)
		{
			if (LastClickButton == MouseButtons.Left)
				this.Close();
		}

		private void ImageViewer_DoubleClick(object sender, System.EventArgs e)
		{
			if (LastClickButton == MouseButtons.Left)
				this.Close();
		}

		private void ImageViewer_Load(object sender, System.EventArgs e)
		{
			using (Graphics g = CreateGraphics())
			{
				WinUtil.FixLayout(g, toolbar, pictureBoxProgress, labelInfo);
				labelInfo.Width = 2000;
			}

			// formLoaded is set before the delayed open runs, so that open goes straight through.
			formLoaded = true;

			hideTopPanelTimer.Start();

			if (delayedOpen != null)
			{
				delayedOpen();
				delayedOpen = null;
			}
		}

		private void ImageViewer_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
				// The worker is cancelled before the images are disposed, so it posts no more
				// navigation to a closing form.
				if (SlideshowThreadInst != null)
					SlideshowThreadInst.Cancel();
			}
			catch {}

			try
			{
				imageList.PreloadingCancel();
			}
			catch {}

			try
			{
				if (pictureBox.Image != null)
					pictureBox.Image.Dispose();
			}
			catch {}

			try
			{
				pictureBoxProgress.Visible = false;
			}
			catch {}


		}

		private void toolbar_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ImageViewer_KeyDown(sender, e);
		}

		private void closeButton_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ImageViewer_KeyDown(sender, e);
		}

		private void topPanel_DoubleClick(object sender, System.EventArgs e)
		{
			CmdFullscreen(sender, e);
		}

		private void labelInfo_DoubleClick(object sender, System.EventArgs e)
		{
			CmdFullscreen(sender, e);
		}
	}
}
