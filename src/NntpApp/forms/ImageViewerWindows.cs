/*
 * Shows one image at a time from an image list in a window sized and centred to fit the screen,
 * with windowed and full-screen modes, navigation by keys, mouse, wheel and toolbar, deletion to
 * the recycle bin and an automatic slideshow. Navigation calls go to the image list, which reports
 * back through its OnOpen and OnWait callbacks; those hand their arguments to small data objects
 * whose run methods execute on the main form's thread. The slideshow thread shares needUpdate_,
 * autoSlideshow_ and dtCurrentTime_ with the form under a lock on the form object, and
 * Monitor.PulseAll wakes it whenever they change. Closing cancels that thread and the list's
 * preloading and disposes the shown image.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace NntpApp.forms
{
    public partial class ImageViewerWindows : Form, NntpApp.nntp.IImageViewer
    {
        static util.XResource xresource_ = new util.XResource("forms.ImageViewer");
        /// <summary>
        /// Owns the navigation state; the window only asks it to move, and what is shown changes
        /// when its OnOpen callback fires.
        /// </summary>
        nntp.ImageViewerList imageList_ = new nntp.ImageViewerList();
        private System.Windows.Forms.PictureBox image;
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem menuItemFS;
        /// <summary>
        /// Button of the last mouse press on the image or the form; the double-click handlers close
        /// the window only when this is the left button.
        /// </summary>
        private System.Windows.Forms.MouseButtons buttonRelease_ = MouseButtons.Left;
        private System.Windows.Forms.MenuItem menuItemClose;
        private System.Windows.Forms.Label labelText;
        private bool fullscreen_ = false;
        private bool autoSlideshow_ = false;
        private System.Windows.Forms.PictureBox progressImage;
        /// <summary>
        /// Moment the current slide appeared; the slideshow thread waits until the configured wait
        /// time has passed since then, and DateTime.MinValue means advance without waiting.
        /// </summary>
        private DateTime dtCurrentTime_ = DateTime.Now;
        private controls.CloseButton closeButton;
        private System.Windows.Forms.Panel panelText;
        private controls.XToolbarItem itemPrevious;
        private controls.XToolbarItem itemWindowFS;
        private controls.XToolbarItem itemNext;
        private controls.XToolbarItem itemAutoNext;
        /// <summary>
        /// Set when an image has opened and the slideshow may advance; the thread clears it before
        /// each advance, so each opened image allows at most one step.
        /// </summary>
        private bool needUpdate_ = false;
        private controls.XToolbar toolbar;
        private string currentPath_ = "";
        /// <summary>
        /// True until the first image is laid out, so that the first window is centred on the
        /// working area instead of on its current position.
        /// </summary>
        private bool init_ = true;
        private controls.HDividerControl2 hline;
        private System.Windows.Forms.MenuItem menuItemDelete;
        /// <summary>
        /// Counter values of the shown image, kept so toggleFullScreen can re-open the same file
        /// with the same "n / m" label.
        /// </summary>
        private int winIdxCurrent_ = 0;
        private int winIdxTotal_ = 0;
        /// <summary>
        /// Width divided by height of the shown image, used to scale both sides when it must
        /// shrink.
        /// </summary>
        private double winImageAspect_ = 0.0;
        public ImageViewerWindows() : this(null, null)
        {
        }

        /// <summary>
        /// The order of steps matters: the toolbar items must exist before
        /// UpdatePreviousNextEnabled reads them, and full screen is applied before the first image
        /// so that image is laid out with full-screen bounds.
        /// </summary>
        public ImageViewerWindows(string path, string title)
        {
            NntpApp.Program.SetLanguage();

            InitializeComponent();

            this.Icon = ZalraDor.forms.ZalraDorForm.AppIcon;

            menuItemFS.Text = xresource_[@"menu.fs"];
            menuItemDelete.Text = xresource_[@"menu.delete"];
            menuItemClose.Text = xresource_[@"menu.close"];
            
            setupToolbar();
            UpdatePreviousNextEnabled();

            bool isFS = nntp.AppConfig.Instance.GetImageFullscreen();
            if (isFS)
            {
                toggleFullScreen();
            }

            if (path != null)
            {
                OpenImage(path, title);
            }
            // Subscribed after any initial image is opened; from here on, every open and wait
            // notification from the list updates this window.
            ImageList.OnOpen += imageListCallbackOpen;
            ImageList.OnWait += imageListCallbackWait;
            NntpApp.util.WinUtil.InitColors(this);
        }

        public nntp.ImageViewerList ImageList
        {
            get { return imageList_; }
        }

        /// <summary>
        /// Overrides the designer's toolbar spacing and adds the four items; the full-screen item
        /// starts a new group.
        /// </summary>
        private void setupToolbar()
        {
            toolbar.ItemSpacing = 5;
            toolbar.BoundsSpacing = 1;

            itemPrevious = toolbar.AddItem(xresource_["tool.previous"], NntpApp.Images.ArrowLeftGreen,
                new System.EventHandler(toolItemClickPrevious));
            itemNext = toolbar.AddItem(xresource_["tool.next"], NntpApp.Images.ArrowRightGreen,
                new System.EventHandler(toolItemClickNext));
            itemNext.Style = controls.XToolbarStyle.Check;
            itemWindowFS = toolbar.AddItem(xresource_["tool.fs"], NntpApp.Images.Window,
                new System.EventHandler(toolItemClickFS));
            itemWindowFS.BeginGroup = true;
            itemAutoNext = toolbar.AddItem(xresource_["tool.slideshow"], NntpApp.Images.Image,
                new System.EventHandler(toolItemClickSlideShow));
        }

        /// <summary>
        /// May be raised off the UI thread, so the arguments are copied into an UpdateSlideData
        /// whose run method is queued on the main form's thread without blocking the caller.
        /// </summary>
        private void imageListCallbackOpen(string path, int idxCurrent, int idxTotal)
        {
            UpdateSlideData s = new UpdateSlideData();
            s.idxCurrent = idxCurrent;
            s.idxTotal = idxTotal;
            s.path = path;
            s.viewer = this;

            NntpApp.util.ThreadUtilWindows.RunInMainThreadNoWait(
                ZalraDor.forms.ZalraDorForm.Instance, new ThreadStart(s.run));
        }

        /// <summary>
        /// Carries one open notification to the UI thread; run stores the counter, restarts the
        /// slide timer, wakes the slideshow thread, hides the busy state set by UpdateProgressData
        /// and shows the image.
        /// </summary>
        private class UpdateSlideData
        {
            internal int idxCurrent;
            internal int idxTotal;
            internal string path;
            internal ImageViewerWindows viewer;
            internal void run()
            {
                viewer.winIdxCurrent_ = idxCurrent;
                viewer.winIdxTotal_ = idxTotal;

                // A null path leaves dtCurrentTime_ as it was, so the slideshow interval keeps
                // counting from the previous slide; in both cases needUpdate_ is set and the pulse
                // makes a waiting slideshow thread recheck.
                lock (viewer)
                {
                    if (path != null)
                    {
                        viewer.dtCurrentTime_ = DateTime.Now;
                    }
                    viewer.needUpdate_ = true;
                    Monitor.PulseAll(viewer);
                }

                NntpApp.util.WinUtil.SetBusy(viewer, false);
                viewer.progressImage.Visible = false;
                viewer.OpenImage(path, null, idxCurrent, idxTotal);
            }
        }

        /// <summary>
        /// The list is waiting for an image that is not ready yet; the UI thread is told to show
        /// the busy cursor, the progress icon and the counter.
        /// </summary>
        private void imageListCallbackWait(int idxCurrent, int idxTotal)
        {
            UpdateProgressData s = new UpdateProgressData();
            s.idxTotal = idxTotal;
            s.idxCurrent = idxCurrent;
            s.viewer = this;

            NntpApp.util.ThreadUtilWindows.RunInMainThreadNoWait(
                ZalraDor.forms.ZalraDorForm.Instance, new ThreadStart(s.run));
        }

        private class UpdateProgressData
        {
            internal int idxTotal;
            internal int idxCurrent;
            internal ImageViewerWindows viewer;
            internal void run()
            {
                // The call is queued without waiting, so it can arrive after the window was closed
                // or hidden; then nothing is changed.
                if (!viewer.IsDisposed && viewer.Visible)
                {
                    NntpApp.util.WinUtil.SetBusy(viewer, true);
                    viewer.progressImage.Visible = true;

                    string s = "";
                    // The counter shows only for several images with a valid 1-based index, e.g. 3
                    // and 10 give "3 / 10"; a single image clears the label.
                    if (idxTotal > 1 && idxCurrent >= 1)
                    {
                        s = idxCurrent + @" / " + idxTotal;
                    }
                    viewer.labelText.Text = s;
                }
            }
        }

        /// <summary>
        /// Opens a lone image as 1 of 1, which leaves the counter out of the label.
        /// </summary>
        public void OpenImage(string path, string title)
        {
            this.OpenImage(path, title, 1, 1);
        }

        /// <summary>
        /// currentPath_ is recorded before loading, so a non-image or failed file still becomes the
        /// current path for delete and full-screen toggling. Every exception is swallowed, and the
        /// window is shown even when nothing was loaded.
        /// </summary>
        public void OpenImage(string path, string title, int idxCurrent, int idxTotal)
        {
            try
            {
                currentPath_ = path;
                if (NntpApp.util.FileTypeIdentifier.IsImageType(
                    NntpApp.util.FileTypeIdentifier.GetFileType(path)))
                {
                    Image img = System.Drawing.Image.FromFile(path);
                    try
                    {
                        this.OpenImage(img, title, idxCurrent, idxTotal);
                    }
                    catch
                    {
                        // Disposed only on failure; on success the picture box holds the image
                        // until the next OpenImage or Closing disposes it.
                        try { img.Dispose(); }
                        catch { }
                    }
                }
            }
            catch
            {
            }

            try
            {
                if (!this.Visible)
                {
                    this.Show();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Swaps in the image, then computes the largest size that fits the allowed area without
        /// enlarging, and positions the picture box and the form.
        /// </summary>
        public void OpenImage(System.Drawing.Image img, string title, int idxCurrent, int idxTotal)
        {
            {
                // The old image is disposed only after the picture box points at the new one, so
                // the box never draws a disposed image.
                Image oldImg = this.image.Image;
                this.image.Image = img;
                if (oldImg != null)
                {
                    try { oldImg.Dispose(); }
                    catch { }
                }
            }

            int winCaptionHeight = System.Windows.Forms.SystemInformation.CaptionHeight;
            // Caption plus the top and bottom border, i.e. the height the frame adds around the
            // client area.
            int winFrameHeight = winCaptionHeight
                + System.Windows.Forms.SystemInformation.FrameBorderSize.Height * 2;

            int maxWidth, maxHeight;

            // A zero height is divided as 1, so the ratio stays finite.
            winImageAspect_ = (double)img.Width / (img.Height>0?img.Height:1);

            // The 24 px subtracted is the header panel with the toolbar; full screen may use the
            // whole primary monitor, the window only the working area minus its frame.
            if (this.fullscreen_)
            {
                maxWidth = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Width;
                maxHeight = System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height - 24;
            }
            else
            {
                maxWidth = System.Windows.Forms.SystemInformation.WorkingArea.Width;
                maxHeight = System.Windows.Forms.SystemInformation.WorkingArea.Height - winFrameHeight - 24;
            }

            int windowX = System.Windows.Forms.SystemInformation.WorkingArea.Width / 2;
            int windowY = System.Windows.Forms.SystemInformation.WorkingArea.Height / 2;
            // After the first layout the window keeps its centre and may grow only as far as the
            // nearer edge allows, e.g. working width 1600 and centre x 400 give maxWidth =
            // min(400, 1200) * 2 = 800.
            if (!this.fullscreen_ && !init_)
            {
                windowX = (this.Left + this.Right) / 2;
                windowY = (this.Top + this.Bottom) / 2;

                maxWidth = Math.Min(windowX, System.Windows.Forms.SystemInformation.WorkingArea.Width - windowX) * 2;
                maxHeight = Math.Min(windowY, System.Windows.Forms.SystemInformation.WorkingArea.Height - windowY) * 2 - winFrameHeight - 24;
            }

            int imageWidth = img.Width;
            int imageHeight = img.Height;
            // Width is fitted first, then height, each time deriving the other side from the
            // aspect ratio. For a 2000x1000 image (aspect 2) and limits 1600x700: width becomes
            // 1600 and height 800, then height 700 and width 1400. Smaller images keep their size.
            if (imageWidth > maxWidth)
            {
                imageWidth = maxWidth;
                imageHeight = (int)(maxWidth / winImageAspect_);
            }
            if (imageHeight > maxHeight)
            {
                imageHeight = maxHeight;
                imageWidth = (int)(maxHeight * winImageAspect_);
            }

            this.SuspendLayout();

            // In full screen the picture box is centred in the form and moved down 12 px, half the
            // header, and the close button replaces the missing title bar.
            if (fullscreen_)
            {
                NntpApp.util.WinUtil.SetBounds(this.image,
                    (this.Width - imageWidth) / 2,
                    (this.Height - imageHeight) / 2 + 12,
                    imageWidth, imageHeight);

                this.closeButton.Visible = true;
            }
            else
            {
                // In the window the picture box sits under the 24 px header and the form takes its
                // size, frame and header included, centred on windowX/windowY.
                this.image.SuspendLayout();
                NntpApp.util.WinUtil.SetBounds(this.image,
                    0, 24, imageWidth, imageHeight);

                this.SetBounds(
                    windowX - imageWidth / 2,
                    windowY - (imageHeight + winFrameHeight + 24) / 2,
                    imageWidth, imageHeight + winFrameHeight + 24);

                this.image.ResumeLayout();

                this.closeButton.Visible = false;
            }

            // Header panel and divider follow the new form width.
            NntpApp.util.WinUtil.SetBounds(this.panelText, 0, 0, this.Width, int.MinValue);
            NntpApp.util.WinUtil.SetBounds(this.hline, 0, int.MinValue, this.Width, int.MinValue);

            this.ResumeLayout();

            // Without a title the file name of currentPath_ is used.
            if (title == null)
            {
                title = NntpApp.util.FileNameUtil.GetFilenameWithoutFolder(this.currentPath_);
            }
            this.Text = title;

            string s = title;
            // Only the label gets the counter, e.g. "3 / 10 - name"; the window title stays the
            // bare title.
            if (idxTotal > 1 && idxCurrent >= 1)
            {
                s = idxCurrent + @" / " + idxTotal + @" - " + s;
            }
            labelText.Text = s;

            UpdatePreviousNextEnabled();

            // Later layouts keep the window's current centre.
            init_ = false;
            if (!this.Visible)
            {
                this.Show();
            }
        }

        /// <summary>
        /// Restores only a minimized window; other states are left alone.
        /// </summary>
        public void UnMinimizeWindow()
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// The picture box uses StretchImage, so the aspect-preserving bounds computed in OpenImage
        /// are what keep images undistorted; the 24 px header panel holds the toolbar, progress
        /// icon, label and close button.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageViewer));
            this.image = new System.Windows.Forms.PictureBox();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.menuItemFS = new System.Windows.Forms.MenuItem();
            this.menuItemDelete = new System.Windows.Forms.MenuItem();
            this.menuItemClose = new System.Windows.Forms.MenuItem();
            this.labelText = new System.Windows.Forms.Label();
            this.progressImage = new System.Windows.Forms.PictureBox();
            this.closeButton = new NntpApp.controls.CloseButton();
            this.panelText = new System.Windows.Forms.Panel();
            this.toolbar = new NntpApp.controls.XToolbar();
            this.hline = new NntpApp.controls.HDividerControl2();
            ((System.ComponentModel.ISupportInitialize)(this.image)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressImage)).BeginInit();
            this.panelText.SuspendLayout();
            this.SuspendLayout();
            // 
            // image
            // 
            this.image.BackColor = System.Drawing.Color.Black;
            this.image.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.image.Location = new System.Drawing.Point(0, 24);
            this.image.Name = "image";
            this.image.Size = new System.Drawing.Size(680, 368);
            this.image.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.image.TabIndex = 0;
            this.image.TabStop = false;
            this.image.DoubleClick += new System.EventHandler(this.image_DoubleClick);
            this.image.MouseDown += new System.Windows.Forms.MouseEventHandler(this.image_MouseDown);
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFS,
            this.menuItemDelete,
            this.menuItemClose});
            this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
            // 
            // menuItemFS
            // 
            this.menuItemFS.Index = 0;
            this.menuItemFS.Text = "&Fullscreen";
            this.menuItemFS.Click += new System.EventHandler(this.menuItemFS_Click);
            // 
            // menuItemDelete
            // 
            this.menuItemDelete.Index = 1;
            this.menuItemDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
            this.menuItemDelete.Text = "&Delete...";
            this.menuItemDelete.Click += new System.EventHandler(this.menuItemDelete_Click);
            // 
            // menuItemClose
            // 
            this.menuItemClose.Index = 2;
            this.menuItemClose.Text = "&Close";
            this.menuItemClose.Click += new System.EventHandler(this.menuItemClose_Click);
            // 
            // labelText
            // 
            this.labelText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.labelText.BackColor = System.Drawing.Color.Transparent;
            this.labelText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelText.Location = new System.Drawing.Point(336, 0);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(818, 21);
            this.labelText.TabIndex = 5;
            this.labelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelText.UseMnemonic = false;
            this.labelText.DoubleClick += new System.EventHandler(this.labelText_DoubleClick);
            // 
            // progressImage
            // 
            this.progressImage.BackColor = System.Drawing.Color.Transparent;
            this.progressImage.Image = ((System.Drawing.Image)(resources.GetObject("progressImage.Image")));
            this.progressImage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.progressImage.Location = new System.Drawing.Point(308, 4);
            this.progressImage.Name = "progressImage";
            this.progressImage.Size = new System.Drawing.Size(20, 18);
            this.progressImage.TabIndex = 6;
            this.progressImage.TabStop = false;
            this.progressImage.Visible = false;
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
            // panelText
            // 
            this.panelText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.panelText.BackColor = System.Drawing.SystemColors.Control;
            this.panelText.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("panelText.BackgroundImage")));
            this.panelText.Controls.Add(this.closeButton);
            this.panelText.Controls.Add(this.progressImage);
            this.panelText.Controls.Add(this.labelText);
            this.panelText.Controls.Add(this.toolbar);
            this.panelText.Location = new System.Drawing.Point(0, 0);
            this.panelText.Name = "panelText";
            this.panelText.Size = new System.Drawing.Size(602, 24);
            this.panelText.TabIndex = 8;
            this.panelText.DoubleClick += new System.EventHandler(this.panelText_DoubleClick);
            // 
            // toolbar
            // 
            this.toolbar.BackColor = System.Drawing.Color.Transparent;
            this.toolbar.BoundsSpacing = 2;
            this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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
            // hline
            // 
            this.hline.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.hline.Enabled = false;
            this.hline.Location = new System.Drawing.Point(0, 23);
            this.hline.Name = "hline";
            this.hline.Size = new System.Drawing.Size(608, 2);
            this.hline.TabIndex = 9;
            // 
            // ImageViewerWindows
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(602, 376);
            this.ContextMenu = this.contextMenu;
            this.Controls.Add(this.hline);
            this.Controls.Add(this.image);
            this.Controls.Add(this.panelText);
            this.ForeColor = System.Drawing.Color.Black;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImageViewerWindows";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Load += new System.EventHandler(this.ImageViewerWindows_Load);
            this.Closed += new System.EventHandler(this.ImageViewerWindows_Closed);
            this.DoubleClick += new System.EventHandler(this.ImageViewerWindows_DoubleClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ImageViewerWindows_MouseDown);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ImageViewerWindows_Closing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImageViewerWindows_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.image)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.progressImage)).EndInit();
            this.panelText.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Closes only when the last press was the left button; middle and extra buttons have their
        /// own actions in the mouse-down handler.
        /// </summary>
        private void image_DoubleClick(object sender, System.EventArgs e)
        {
            if (buttonRelease_ == MouseButtons.Left)
            {
                this.Close();
            }
        }

        /// <summary>
        /// The form is disposed as soon as it closes, so it is not reopened; callers can check
        /// IImageViewer.IsDisposed.
        /// </summary>
        private void ImageViewerWindows_Closed(object sender, System.EventArgs e)
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Runs before child controls use arrow keys for focus moves, so arrows always navigate
        /// images; a bare Shift, Control or Alt press is consumed, and Escape closes.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Up)
            {
                toolItemClickPrevious();
                return true;
            }
            if (keyData == Keys.Down)
            {
                toolItemClickNext();
                return true;
            }
            if (keyData == Keys.Shift || keyData == Keys.Control
                || keyData == Keys.Alt)
            {
                return true;
            }
            if (keyData == Keys.Left)
            {
                toolItemClickPrevious();
                return true;
            }
            if (keyData == Keys.Right)
            {
                toolItemClickNext();
                return true;
            }
            if (keyData == Keys.Escape)
            {
                this.Close();
                return true;
            }

            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Also reached from the toolbar and close button key handlers; besides navigation it maps
        /// Home and End to the ends of the list and Enter, F11, F and Space to full screen.
        /// </summary>
        private void ImageViewerWindows_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Left
                || e.KeyCode == Keys.PageUp)
            {
                e.Handled = true;
                toolItemClickPrevious();
            }
            else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Right
                || e.KeyCode == Keys.PageDown)
            {
                e.Handled = true;
                toolItemClickNext();
            }
            else if (e.KeyCode == Keys.Home)
            {
                e.Handled = true;
                clickFirst();
            }
            else if (e.KeyCode == Keys.End)
            {
                e.Handled = true;
                clickLast();
            }
            else if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.F11 ||
                e.KeyCode == Keys.F || e.KeyCode == Keys.Space)
            {
                e.Handled = true;
                toggleFullScreen();
            }
            else if (e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                this.Close();
            }
        }
        
        /// <summary>
        /// Wheel up goes back, wheel down forward; a zero delta does nothing.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            if (e.Delta > 0)
            {
                toolItemClickPrevious();
            }
            if (e.Delta < 0)
            {
                toolItemClickNext();
            }
        }

        private void toolItemClickPrevious()
        {
            this.gotoPrevious(true);
        }

        /// <summary>
        /// Preloading starts and any slideshow stops before moving; at the start of the list a
        /// sound plays, but the navigate call is still made. With Ctrl, Alt or Shift held and
        /// checkSlideshow true, it jumps by series; the new image arrives later through the OnOpen
        /// callback.
        /// </summary>
        private void gotoPrevious(bool checkSlideshow)
        {
            imageList_.PreloadingStart();

            stopSlideShowIfEnabled();

            if (!imageList_.IsPrevious())
            {
                NntpApp.util.WinUtil.PlayPingSound();
            }

            if (checkSlideshow && this.checkSkipSubjectModifier())
            {
                imageList_.NavigatePreviousSeries();
            }
            else
            {
                imageList_.NavigatePrevious();
            }

            UpdatePreviousNextEnabled();
        }

        /// <summary>
        /// True when any of Control, Alt or Shift is held at the moment of the call.
        /// </summary>
        private bool checkSkipSubjectModifier()
        {
            System.Windows.Forms.Keys keys = System.Windows.Forms.Control.ModifierKeys;
            return (((keys & Keys.Control) != 0) || ((keys & Keys.Alt) != 0)
                || ((keys & Keys.Shift) != 0));
        }

        /// <summary>
        /// Manual step: stops the slideshow and honours the series modifiers.
        /// </summary>
        private void toolItemClickNext()
        {
            this.gotoNext(false, true);
        }

        /// <summary>
        /// Slideshow step: keeps the slideshow running and ignores held modifiers.
        /// </summary>
        private void toolItemAutoNext()
        {
            this.gotoNext(true, false);
        }

        /// <summary>
        /// checkSlideshow true keeps the slideshow running; checkSkipSubject allows a series jump
        /// when a modifier is held.
        /// </summary>
        private void gotoNext(bool checkSlideshow, bool checkSkipSubject)
        {
            imageList_.PreloadingStart();

            if (!checkSlideshow)
            {
                stopSlideShowIfEnabled();
            }

            if (!imageList_.IsNext())
            {
                NntpApp.util.WinUtil.PlayPingSound();
            }

            if (checkSkipSubject && this.checkSkipSubjectModifier())
            {
                imageList_.NavigateNextSeries();
            }
            else
            {
                imageList_.NavigateNext();
            }

            UpdatePreviousNextEnabled();
        }

        /// <summary>
        /// Home key: jumps to the list's start, stopping any slideshow.
        /// </summary>
        private void clickFirst()
        {
            imageList_.PreloadingStart();

            stopSlideShowIfEnabled();

            imageList_.NavigateStart();

            UpdatePreviousNextEnabled();
        }


        /// <summary>
        /// End key: jumps to the list's end, stopping any slideshow.
        /// </summary>
        private void clickLast()
        {
            imageList_.PreloadingStart();

            stopSlideShowIfEnabled();

            imageList_.NavigateEnd();

            UpdatePreviousNextEnabled();
        }


        /// <summary>
        /// Posted by the slideshow thread at the end of the list; it checks the mode again because
        /// the user may already have left full screen.
        /// </summary>
        private void delayedUnFullScreen()
        {
            if (fullscreen_)
            {
                toggleFullScreen();
            }
        }

        /// <summary>
        /// Switches border and window state, stores the choice in the config, re-opens the current
        /// file from disk so the layout uses the new bounds, then notifies listeners.
        /// </summary>
        private void toggleFullScreen()
        {
            if (fullscreen_)
            {
                fullscreen_ = false;
                
                this.FormBorderStyle = FormBorderStyle.Sizable;
                this.WindowState = FormWindowState.Normal;

                this.image.Dock = DockStyle.None;
            }
            else
            {
                fullscreen_ = true;
                
                this.FormBorderStyle = FormBorderStyle.None;
                this.WindowState = FormWindowState.Maximized;

                this.image.Dock = DockStyle.None;
            }

            itemWindowFS.Checked = fullscreen_;
            nntp.AppConfig.Instance.SetImageFullscreen(fullscreen_);

            OpenImage(currentPath_, null, winIdxCurrent_, winIdxTotal_);

            if (FullscreenModeChanged != null)
            {
                FullscreenModeChanged(fullscreen_);
            }
        }

        /// <summary>
        /// Raised after each toggle with the new mode.
        /// </summary>
        public delegate void FullscreenListener(bool isFullscreen);
        public event FullscreenListener FullscreenModeChanged;
        
        private void menuItemFS_Click(object sender, System.EventArgs e)
        {
            toggleFullScreen();
        }

        private void menuItemClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Syncs the check mark with the mode each time the menu opens.
        /// </summary>
        private void contextMenu_Popup(object sender, System.EventArgs e)
        {
            menuItemFS.Checked = fullscreen_;
        }

        private void menuItemDelete_Click(object sender, EventArgs e)
        {
            this.deleteCurrentFile();
        }

        /// <summary>
        /// After confirmation it first moves to the next image; if currentPath_ is then empty or
        /// unchanged, nothing replaced the file, so the window closes. The file is then removed
        /// from the list and moved to the recycle bin.
        /// </summary>
        private void deleteCurrentFile() {
            if (MessageBox.Show(this,
                xresource_["message.file.delete"],
                xresource_["message.file.delete.head"],
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            if (NntpApp.util.StringUtil.IsNotEmpty(currentPath_))
            {
                string oldPath = currentPath_;
                this.toolItemClickNext();
                if (currentPath_ == "" || currentPath_ == oldPath)
                {
                    this.Close();
                }

                imageList_.RemoveFile(oldPath);
                NntpApp.util.FileUtil.DeleteRecycleBin(oldPath);
            }
        }

        /// <summary>
        /// Records the button for the double-click check; middle closes, XButton1 goes forward and
        /// XButton2 back.
        /// </summary>
        private void image_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            buttonRelease_ = e.Button;
            if (e.Button == MouseButtons.Middle)
            {
                this.Close();
            }
            else if (e.Button == MouseButtons.XButton1)
            {
                toolItemClickNext();
            }
            else if (e.Button == MouseButtons.XButton2)
            {
                toolItemClickPrevious();
            }
        }

        /// <summary>
        /// Turns the slideshow on, then clears needUpdate_ so the thread waits until OpenSelected
        /// has opened an image and its OnOpen callback sets the flag again.
        /// </summary>
        public void StartSlideshow()
        {
            startStopAutoNext(true);
            needUpdate_ = false;

            imageList_.NavigateFirstMissingFile();
            imageList_.OpenSelected();
        }

        private void toolItemClickPrevious(object sender, System.EventArgs e)
        {
            toolItemClickPrevious();
        }

        private void toolItemClickNext(object sender, System.EventArgs e)
        {
            toolItemClickNext();
        }

        private void toolItemClickFS(object sender, System.EventArgs e)
        {
            toggleFullScreen();
        }

        /// <summary>
        /// A toolbar start counts as manual, so the first advance comes after the full wait time.
        /// </summary>
        private void toolItemClickSlideShow(object sender, System.EventArgs e)
        {
            startStopAutoNext(true);
        }

        private void ImageViewerWindows_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            buttonRelease_ = e.Button;
            if (e.Button == MouseButtons.Middle)
            {
                this.Close();
            }
            else if (e.Button == MouseButtons.XButton1)
            {
                toolItemClickNext();
            }
            else if (e.Button == MouseButtons.XButton2)
            {
                toolItemClickPrevious();
            }
        }
        
        /// <summary>
        /// Previous and next are enabled from the list's state; Invalidate redraws the toolbar with
        /// it.
        /// </summary>
        public void UpdatePreviousNextEnabled()
        {
            itemPrevious.Enabled = imageList_.IsPrevious();
            itemNext.Enabled = imageList_.IsNext();
            toolbar.Invalidate();
        }

        /// <summary>
        /// Flips the slideshow flag. On start, a manual call sets the timer to now (full wait),
        /// otherwise to DateTime.MinValue (no wait); the thread is created once and reused, and the
        /// pulse wakes it. Stopping only clears the flag, which makes the thread go back to
        /// waiting.
        /// </summary>
        private void startStopAutoNext(bool manually)
        {
            autoSlideshow_ = !autoSlideshow_;
            itemAutoNext.Checked = autoSlideshow_;
            if (autoSlideshow_)
            {
                imageList_.PreloadingStart();

                lock (this)
                {
                    if (manually)
                    {
                        dtCurrentTime_ = DateTime.Now;
                    }
                    else
                    {
                        dtCurrentTime_ = DateTime.MinValue;
                    }
                    needUpdate_ = true;
                    if (slideshowThread_ == null)
                    {
                        slideshowThread_ = new SlideshowThread(this);
                    }
                    Monitor.PulseAll(this);
                }
            }
        }

        /// <summary>
        /// Needed because startStopAutoNext toggles; this only ever turns the slideshow off.
        /// </summary>
        private void stopSlideShowIfEnabled()
        {
            if (autoSlideshow_)
            {
                startStopAutoNext(false);
            }
        }

        private void closeButton_ButtonClicked(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void ImageViewerWindows_DoubleClick(object sender, System.EventArgs e)
        {
            if (buttonRelease_ == MouseButtons.Left)
            {
                this.Close();
            }
        }
        /// <summary>
        /// Fixes the header layout with the current Graphics; the label is made 2000 px wide so
        /// long titles run under the panel's right edge.
        /// </summary>
        private void ImageViewerWindows_Load(object sender, System.EventArgs e)
        {
            using (System.Drawing.Graphics g = this.CreateGraphics())
            {
                NntpApp.util.WinUtil.FixLayout(g, toolbar, progressImage, labelText);
                labelText.Width = 2000;
            }
        }

        /// <summary>
        /// Double-clicking the header toggles full screen instead of closing.
        /// </summary>
        private void panelText_DoubleClick(object sender, System.EventArgs e)
        {
            toolItemClickFS(sender, e);
        }

        private void labelText_DoubleClick(object sender, System.EventArgs e)
        {
            toolItemClickFS(sender, e);
        }

        /// <summary>
        /// Keys pressed while the toolbar has focus are handled like the form's own.
        /// </summary>
        private void toolbar_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            ImageViewerWindows_KeyDown(sender, e);
        }

        private void closeButton_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            ImageViewerWindows_KeyDown(sender, e);
        }
        
        /// <summary>
        /// Each step has its own try, so one failure does not skip the rest: stop the slideshow
        /// thread, cancel preloading, dispose the shown image, hide the progress icon.
        /// </summary>
        private void ImageViewerWindows_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                if (slideshowThread_ != null)
                {
                    slideshowThread_.cancel();
                }
            }
            catch { }
            try
            {
                imageList_.PreloadingCancel();
            }
            catch { }
            try
            {
                if (image.Image != null)
                {
                    image.Image.Dispose();
                }
            }
            catch { }

            try
            {
                progressImage.Visible = false;
            }
            catch { }
		}

        /// <summary>
        /// The IImageViewer members forward to the Form's own.
        /// </summary>
        bool NntpApp.nntp.IImageViewer.IsDisposed
        {
            get { return this.IsDisposed; }
        }

        void NntpApp.nntp.IImageViewer.Show()
        {
            this.Show();
        }

        void NntpApp.nntp.IImageViewer.BringToFront()
        {
            this.BringToFront();
        }
    }
}
