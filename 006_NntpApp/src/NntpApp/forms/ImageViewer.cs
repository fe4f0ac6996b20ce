/*
 * A window that shows one image at a time from an ImageViewerList and lets the user page through
 * it by keys, mouse wheel, side buttons or toolbar, toggle full screen, delete the current file,
 * or run a slideshow. Navigation calls go to the list, which reports back through OnWait and
 * OnOpen; these handlers marshal onto the main thread and then reach SetImage and ResizeImage to
 * show and fit the picture. The slideshow runs on its own thread and waits on this form's monitor.
 * It shares m_bSlideShowSwitch, m_slideShowLastSwitch and m_isSlideShowMode with the UI thread
 * under lock(this). Images opened before Load are held back until the form is initialized.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using wx;

using NntpApp.nntp;
using NntpApp.controls;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// Summary description for ImageViewer.
	/// </summary>
	public class ImageViewer : Form, IImageViewer
	{
		private static XResource m_res = new XResource("NntpApp.forms.ImageViewer");

		/// <summary>
		/// How many milliseconds the cursor must stay still in full screen before mouseTimer_Tick
		/// hides the top bar.
		/// </summary>
		const int SLIDE_MOVE_IDLE_TIME = 3000;

		ImageViewerList m_imageList = new ImageViewerList();
		/// <summary>
		/// Last button pressed over the picture or form, recorded in pictureBox_MouseDown; the
		/// double-click handlers close the window only when it is Left.
		/// </summary>
		MouseButtons m_mouseButton = MouseButtons.Left;
		bool m_isFullscreen = false;
		bool m_isSlideShowMode = false;
		/// <summary>
		/// Time the current slideshow image was opened; the slideshow thread counts the delay from
		/// here, and DateTime.MinValue means advance without waiting.
		/// </summary>
		DateTime m_slideShowLastSwitch = DateTime.Now;
		/// <summary>
		/// Set when an image has been opened and the slideshow may advance again; the slideshow
		/// thread clears it before each advance, so it never moves on until OnOpen reports the next
		/// image.
		/// </summary>
		bool m_bSlideShowSwitch = false;
		SlideShowRunnable m_slideShowRunnable = null;
		/// <summary>
		/// Starts off-screen so the first timer tick always counts as a move and shows the top bar.
		/// </summary>
		Point m_mouseLocationLast = new Point(-1, -1);
		DateTime m_mouseLocationLastTime = DateTime.MinValue;
		string m_path = "";
		int m_idxCurrent = 0;
		int m_idxTotal = 0;
		double m_imageAspectRatio = 0.0; //width/height

		XToolbarItem m_itemPrevious;
		XToolbarItem m_itemNext;
		XToolbarItem m_itemFullscreen;
		XToolbarItem m_itemSlideshow;
		
		System.Windows.Forms.Timer m_mouseTimer;

		public event FullscreenListener FullscreenModeChanged;
		public delegate void FullscreenListener(bool isFullscreen);

		#region Design code

		private System.Windows.Forms.PictureBox m_pictureBox;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ContextMenu m_cm;
		private System.Windows.Forms.MenuItem m_miFullscreen;
		private System.Windows.Forms.MenuItem m_miExit;
		private System.Windows.Forms.Label m_lblTitle;
		private System.Windows.Forms.PictureBox m_wait;
		private NntpApp.controls.CloseButton m_closeButton;
		private System.Windows.Forms.Panel m_top;
		private NntpApp.controls.HDividerControl2 m_hDivider1;
		private NntpApp.controls.XToolbar m_btns;
		private System.Windows.Forms.MenuItem m_miDelete;

		/// <summary>
		/// Holds the latest SetImage call requested before Load; only the most recent one is kept,
		/// and ImageViewer_Load runs it.
		/// </summary>
		private ThreadStart m_firstRunnable = null;
		private bool m_initialized = false;

		public ImageViewer()
			: this(null, null)
		{
		}

		/// <summary>
		/// Construct image viewer.
		/// </summary>
		/// <param name="path">Image to display.</param>
		/// <param name="title">Title.</param>
		public ImageViewer(string path, string title)
		{
			// Runs first, before the controls are built and before the localized texts below are
			// looked up.
			Program.SetLanguage();

			InitializeComponent();

			this.Icon = ZalraDor.AppIcon;

			m_miFullscreen.Text = m_res["Full Screen"];
			m_miDelete.Text = m_res["Delete"];
			m_miExit.Text = m_res["Copy Filename"];

			//----------
			// Buttons

			InitButtons();
			UpdatePreviousNextEnabled();

			//----------
			// Fullscreen

			bool fullscreen = AppConfig.Instance.GetImageFullscreen();
			// The saved full-screen choice is applied before the first image opens, so that image
			// is laid out at the full-screen size.
			if( fullscreen )
			{
				SwitchFullscreen();
			}

			//----------

			if( path != null )
			{
				OpenImage( path, title );
			}

			// The list reports its progress only through these two handlers; both may be called
			// off the UI thread.
			ImageList.OnOpen += new ImageViewerList.OpenDlg( OnOpen );
			ImageList.OnWait += new ImageViewerList.WaitDlg( OnWait );
			
			WinUtil.InitColors( this );
		}
		
		public ImageViewerList ImageList
		{
			get
			{
				return m_imageList;
			}
		}

		/// <summary>
		/// Adds the four toolbar items in order; the next and slideshow items are kept so
		/// UpdatePreviousNextEnabled and SetSlideShowMode can change their state.
		/// </summary>
		private void InitButtons()
		{
			m_btns.ItemSpacing = 5;
			m_btns.BoundsSpacing = 1;
			
			m_itemPrevious = m_btns.AddItem(
				m_res["Previous Image"],
				Images.ArrowLeftGreen,
				new System.EventHandler( ButtonEvent_GotoPrevious ) );

			m_itemNext = m_btns.AddItem(
				m_res["Next Image"],
				Images.ArrowRightGreen,
				new System.EventHandler( ButtonEvent_GotoNext ) );
			m_itemNext.Style = XToolbarStyle.DropdownLeft;

			m_itemFullscreen = m_btns.AddItem(
				m_res["Full Screen-2"],
				Images.Window,
				new System.EventHandler( ButtonEvent_Fullscreen ) );
			m_itemFullscreen.BeginGroup = true;

			m_itemSlideshow = m_btns.AddItem(
				m_res["Slideshow"],
				Images.Image,
				new System.EventHandler( ButtonEvent_Slideshow ) );
		}


		/// <summary>
		/// Called by the list when an image is ready. It switches to the main thread, stores the
		/// counters, restarts the slideshow delay when a path is given, and pulses the slideshow
		/// thread before showing the image. A null path still sets the flag but keeps the old start
		/// time.
		/// </summary>
		private void OnOpen( string path, int idxCurrent, int idxTotal )
		{
			ImageViewer t = this;
			ThreadUtilWindows.RunInMainThreadNoWait( ZalraDor.Instance, new ThreadStart(delegate() {
				t.m_idxCurrent = idxCurrent;
				t.m_idxTotal = idxTotal;
				lock( t )
				{
					if( path != null )
					{
						t.m_slideShowLastSwitch = DateTime.Now;
					}
					t.m_bSlideShowSwitch = true;
					Monitor.PulseAll( t );
				}

				WinUtil.SetBusy( t, false );
				t.m_wait.Visible = false;

				t.OpenImage( path, null, idxCurrent, idxTotal );
			}));
		}
		
		
		/// <summary>
		/// Called by the list while an image is still loading: shows the busy cursor and wait icon
		/// and a bare counter such as "3 / 10", but only while the form is alive and visible.
		/// </summary>
		private void OnWait( int idxCurrent, int idxTotal )
		{
			ImageViewer t = this;
			ThreadUtilWindows.RunInMainThreadNoWait( ZalraDor.Instance, new ThreadStart(delegate() {
				t.m_idxTotal = idxTotal;
				t.m_idxCurrent = idxCurrent;
				
				if( !t.IsDisposed && t.Visible )
				{
					WinUtil.SetBusy( t, true );
					t.m_wait.Visible = true;
					string text = "";
					if( idxTotal > 1 && idxCurrent >= 1 )
					{
						text = idxCurrent + " / " + idxTotal;
					}
					t.m_lblTitle.Text = text;
				}
			}));
		}
		
		/// <summary>
		/// Load and display the image at path.
		/// </summary>
		/// <param name="path">File with image.</param>
		/// <param name="title">Label to display next to filename.</param>
		public void OpenImage( string path, string title )
		{
			OpenImage( path, title, 1, 1 );
		}


		/// <summary>
		/// Stores the path before loading so SetImage can build the default title from it; if
		/// loading throws, the earlier path is restored and the error is logged.
		/// </summary>
		public void OpenImage( string path, string title, int idxCurrent, int idxTotal )
		{
			string oldPath = m_path;
			try
			{
				m_path = path;

				if( FileTypeIdentifier.IsImageType( FileTypeIdentifier.GetFileType( path )))
				{
					Image img = Image.FromFile( path );
					try
					{
						OpenImage( img, title, idxCurrent, idxTotal );
					}
					catch( Exception )
					{
						// The new image is disposed only if showing it failed; once shown, the
						// picture box owns it and SetImage disposes it when it is replaced.
						try { img.Dispose(); } catch( Exception ) {}
					}
				}
			}
			catch( Exception x )
			{
				m_path = oldPath;
				AppLog.Log( "ImageViewer.OpenImage", x );
			}
				
			// Show runs even after a failed load, so the window still appears.
			try
			{
				if( !Visible ) Show();
			}
			catch( Exception ) {}
		}
		
		
		public void OpenImage( Image img, string title, int idxCurrent, int idxTotal )
		{
			ImageViewer t = this;
			// Before Load has run, the form's layout is not ready, so the call is stored in
			// m_firstRunnable instead of running now.
			if( m_initialized ) {
				SetImage( img, title, idxCurrent, idxTotal );
			}
			else {
				m_firstRunnable = new ThreadStart(delegate() {
					t.SetImage( img, title, idxCurrent, idxTotal );
				});
			}
		}
		
		
		private void SetImage( Image img, string title, int idxCurrent, int idxTotal )
		{
			AppLog.Trace( "SetImage(...)", "" + Environment.StackTrace );
			// The old image is disposed only after the new one is assigned, so the picture box
			// never holds a disposed image.
			Image oldImage = m_pictureBox.Image;

			m_pictureBox.Image = img;
			
			if( oldImage != null )
			{
				try { oldImage.Dispose(); } catch( Exception ) {}
			}
		
			if( m_isFullscreen )
			{
				m_closeButton.Visible = true;
			}
			else
			{
				m_closeButton.Visible = false;
			}
			SuspendLayout();

			ResizeImage();
			WinUtil.SetBounds( m_top, 0, 0, Width, int.MinValue );
			WinUtil.SetBounds( m_hDivider1, 0, int.MinValue, Width, int.MinValue );
			ResumeLayout();

			// Without a title the file name from m_path is used; with idxTotal 10 and idxCurrent 3
			// the label reads "3 / 10 : name", and with a single image it is just the name.
			if( title == null )
			{
				title = FileNameUtil.GetFilenameWithoutFolder( m_path );
			}
			Text = title;
			
			string status = title;
			if( idxTotal > 1 && idxCurrent >= 1 )
			{
				status = idxCurrent + " / " + idxTotal + " : " + status;
			}
			m_lblTitle.Text = status;

			UpdatePreviousNextEnabled();
			
			if( !Visible ) Show();
		}


		/// <summary>
		/// Fits the image inside the client area and keeps its aspect ratio. It takes the full
		/// width first and shrinks to the height if it does not fit. Example in full screen with a
		/// 1920x1080 client and a 1000x2000 image: ratio 0.5, height 3840 &gt; 1080, so the box
		/// becomes 540x1080. The box is centered on the client center, whose y is shifted down by
		/// the top bar height when the window is not full screen.
		/// </summary>
		void ResizeImage()
		{
			AppLog.Trace( "ResizeImage()", "" );
			Image img = m_pictureBox.Image;
			if( img == null )
			{
				return;
			}

			//----------

			m_imageAspectRatio = 1.0 * img.Width / ( img.Height <= 0 ? 1 : img.Height );
			
			Size cs = ClientSize;
			int cw = cs.Width;
			int ch = cs.Height;
			if( !m_isFullscreen )
			{
				ch -= m_top.MinimumSize.Height;
			}
			int cx = cw / 2;
			int cy = ch / 2 + ( m_isFullscreen ? 0 : m_top.MinimumSize.Height );
			int setWidth = img.Width;
			int setHeight = img.Height;

			setWidth = cw;
			setHeight = (int)( cw / m_imageAspectRatio );
			if( setWidth > cw )
			{
				setWidth = cw;
				setHeight = (int)( cw / m_imageAspectRatio );
			}
			if( setHeight > ch )
			{
				setHeight = ch;
				setWidth = (int)( ch * m_imageAspectRatio );
			}

			SuspendLayout();
			m_pictureBox.SuspendLayout();

			AppLog.Log( "    " + setWidth + " x " + setHeight );
			// The size is set through the underlying widget, and the position is then computed
			// from the box's resulting Width and Height.
			m_pictureBox.WxWidgetsControl.ClientSize = new Size( setWidth, setHeight );
			m_pictureBox.Location = new Point( cx - m_pictureBox.Width / 2, cy - m_pictureBox.Height / 2 );

			m_pictureBox.ResumeLayout();
			ResumeLayout();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The mouse timer is stopped first so its Tick cannot fire while the form is torn
				// down.
				m_mouseTimer.Stop();
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}
		
		
		/// <summary>
		/// Designer-built layout: creates the controls and hooks every event handler used below,
		/// including the shared MouseDown handler for the form and the picture.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageViewer));
			this.m_pictureBox = new System.Windows.Forms.PictureBox();
			this.m_mouseTimer = new System.Windows.Forms.Timer();
			this.m_cm = new System.Windows.Forms.ContextMenu();
			this.m_miFullscreen = new System.Windows.Forms.MenuItem();
			this.m_miDelete = new System.Windows.Forms.MenuItem();
			this.m_miExit = new System.Windows.Forms.MenuItem();
			this.m_lblTitle = new System.Windows.Forms.Label();
			this.m_wait = new System.Windows.Forms.PictureBox();
			this.m_closeButton = new NntpApp.controls.CloseButton();
			this.m_top = new System.Windows.Forms.Panel();
			this.m_btns = new NntpApp.controls.XToolbar();
			this.m_hDivider1 = new NntpApp.controls.HDividerControl2();
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_wait)).BeginInit();
			this.m_top.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_pictureBox
			// 
			this.m_pictureBox.BackColor = System.Drawing.Color.Black;
			this.m_pictureBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_pictureBox.Location = new System.Drawing.Point(0, 24);
			this.m_pictureBox.Name = "m_pictureBox";
			this.m_pictureBox.Size = new System.Drawing.Size(680, 368);
			this.m_pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.m_pictureBox.TabIndex = 0;
			this.m_pictureBox.TabStop = false;
			this.m_pictureBox.DoubleClick += new System.EventHandler(this.PictureBoxOnDoubleClick);
			this.m_pictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
			// 
			// m_cm
			// 
			this.m_cm.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.m_miFullscreen,
            this.m_miDelete,
            this.m_miExit});
			this.m_cm.Popup += new System.EventHandler(this.cm_Popup);
			// 
			// m_miFullscreen
			// 
			this.m_miFullscreen.Index = 0;
			this.m_miFullscreen.Text = "Full Screen";
			this.m_miFullscreen.Click += new System.EventHandler(this.miFullscreen_Click);
			// 
			// m_miDelete
			// 
			this.m_miDelete.Index = 1;
			this.m_miDelete.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.m_miDelete.Text = "Delete";
			this.m_miDelete.Click += new System.EventHandler(this.miDelete_Click);
			// 
			// m_miExit
			// 
			this.m_miExit.Index = 2;
			this.m_miExit.Text = "Set as Desktop";
			this.m_miExit.Click += new System.EventHandler(this.miExit_Click);
			// 
			// m_lblTitle
			// 
			this.m_lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.m_lblTitle.BackColor = System.Drawing.Color.Transparent;
			this.m_lblTitle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_lblTitle.Location = new System.Drawing.Point(336, 0);
			this.m_lblTitle.Name = "m_lblTitle";
			this.m_lblTitle.Size = new System.Drawing.Size(818, 21);
			this.m_lblTitle.TabIndex = 5;
			this.m_lblTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.m_lblTitle.UseMnemonic = false;
			this.m_lblTitle.DoubleClick += new System.EventHandler(this.lblTitle_DoubleClick);
			// 
			// m_wait
			// 
			this.m_wait.BackColor = System.Drawing.Color.Transparent;
			this.m_wait.Image = ((System.Drawing.Image)(resources.GetObject("m_wait.Image")));
			this.m_wait.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_wait.Location = new System.Drawing.Point(308, 4);
			this.m_wait.Name = "m_wait";
			this.m_wait.Size = new System.Drawing.Size(20, 18);
			this.m_wait.TabIndex = 6;
			this.m_wait.TabStop = false;
			this.m_wait.Visible = false;
			// 
			// m_closeButton
			// 
			this.m_closeButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.m_closeButton.BackColor = System.Drawing.SystemColors.Control;
			this.m_closeButton.Location = new System.Drawing.Point(585, 4);
			this.m_closeButton.Name = "m_closeButton";
			this.m_closeButton.Size = new System.Drawing.Size(16, 16);
			this.m_closeButton.TabIndex = 7;
			this.m_closeButton.Visible = false;
			this.m_closeButton.ButtonClicked += new System.EventHandler(this.CloseButtonClicked);
			this.m_closeButton.KeyDown += new System.Windows.Forms.KeyEventHandler(this.CloseButton_KeyDown);
			// 
			// m_top
			// 
			this.m_top.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.m_top.BackColor = System.Drawing.SystemColors.Control;
			this.m_top.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("m_top.BackgroundImage")));
			this.m_top.Controls.Add(this.m_closeButton);
			this.m_top.Controls.Add(this.m_wait);
			this.m_top.Controls.Add(this.m_lblTitle);
			this.m_top.Controls.Add(this.m_btns);
			this.m_top.Location = new System.Drawing.Point(0, 0);
			this.m_top.Name = "m_top";
			this.m_top.Size = new System.Drawing.Size(602, 24);
			this.m_top.TabIndex = 8;
			this.m_top.DoubleClick += new System.EventHandler(this.m_top_DoubleClick);
			// 
			// m_btns
			// 
			this.m_btns.BackColor = System.Drawing.Color.Transparent;
			this.m_btns.BoundsSpacing = 2;
			this.m_btns.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.m_btns.ItemSpacing = 10;
			this.m_btns.Location = new System.Drawing.Point(0, 0);
			this.m_btns.MarginBottom = 5;
			this.m_btns.MarginLeft = 10;
			this.m_btns.MarginRight = 5;
			this.m_btns.MarginTop = 3;
			this.m_btns.Name = "m_btns";
			this.m_btns.Size = new System.Drawing.Size(301, 24);
			this.m_btns.TabIndex = 10;
			this.m_btns.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_btns_KeyDown);
			// 
			// m_hDivider1
			// 
			this.m_hDivider1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.m_hDivider1.Enabled = false;
			this.m_hDivider1.Location = new System.Drawing.Point(0, 23);
			this.m_hDivider1.Name = "m_hDivider1";
			this.m_hDivider1.Size = new System.Drawing.Size(608, 2);
			this.m_hDivider1.TabIndex = 9;
			// 
			// m_mouseTimer
			// 
			this.m_mouseTimer.Name = "m_mouseTimer";
			this.m_mouseTimer.Interval = 200;
			this.m_mouseTimer.Tick += new System.EventHandler(this.mouseTimer_Tick);
			// 
			// ImageViewer
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(602, 376);
			this.ContextMenu = this.m_cm;
			this.Controls.Add(this.m_hDivider1);
			this.Controls.Add(this.m_pictureBox);
			this.Controls.Add(this.m_top);
			this.ForeColor = System.Drawing.Color.Black;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.FormMaximizeMethod = System.Windows.Forms.FormMaximizeMethod.LikeOriginalForm;
			this.Name = "ImageViewer";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Load += new System.EventHandler(this.ImageViewer_Load);
			this.Closed += new System.EventHandler(this.ImageViewer_Closed);
			this.DoubleClick += new System.EventHandler(this.ImageViewer_DoubleClick);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBox_MouseDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ImageViewer_Closing);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.this_KeyDown);
			this.Resize += new System.EventHandler(this.ImageViewer_Resize);
			((System.ComponentModel.ISupportInitialize)(this.m_pictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_wait)).EndInit();
			this.m_top.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		public void UnMinimizeWindow()
		{
			if( WindowState == FormWindowState.Minimized )
			{
				WindowState = FormWindowState.Normal;
			}
		}
		

		private void ImageViewer_DoubleClick( object sender, System.EventArgs e )
		{
			// use double-click to close ... that's the most intuitive to most users
			if( (int)m_mouseButton == (int)MouseButtons.Left )
			{
				Close();
			}
		}
		
		private void ImageViewer_Closed( object sender, System.EventArgs e )
		{
			Dispose( true );
		}
		
		/// <summary>
		/// Arrow keys and Escape are handled here because WinForms treats them as dialog keys,
		/// which would otherwise move focus between controls before KeyDown sees them. Modifier
		/// keys pressed alone are swallowed.
		/// </summary>
		protected override bool ProcessDialogKey( Keys keyData )
		{
			if( keyData == Keys.Up )
			{
				OnPrevious();
				return true;
			}
			if( keyData == Keys.Down )
			{
				OnNext();
				return true;
			}
			if( keyData == Keys.Shift || keyData == Keys.Control || keyData == Keys.Alt )
			{
				return true;
			}
			if( keyData == Keys.Left )
			{
				OnPrevious();
				return true;
			}
			if( keyData == Keys.Right )
			{
				OnNext();
				return true;
			}
			if( keyData == Keys.Escape )
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey( keyData );
		}
		
		/// <summary>
		/// Also wired to the toolbar and close button, so the same keys work whichever of these has
		/// focus. Enter, F11, F and Space toggle full screen.
		/// </summary>
		private void this_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			AppLog.Trace( "ImageViewer.this_KeyDown", "" + e.KeyCode );
			
			if( e.KeyCode == Keys.Up || e.KeyCode == Keys.Left || e.KeyCode == Keys.PageUp )
			{
				e.Handled = true;
				OnPrevious();
			}
			else if( e.KeyCode == Keys.Down || e.KeyCode == Keys.Right || e.KeyCode == Keys.PageDown )
			{
				e.Handled = true;
				OnNext();
			}
			else if( e.KeyCode == Keys.Home )
			{
				e.Handled = true;
				OnFirst();
			}
			else if( e.KeyCode == Keys.End )
			{
				e.Handled = true;
				OnLast();
			}
			else if( e.KeyCode == Keys.Enter || e.KeyCode == Keys.F11 || e.KeyCode == Keys.F || e.KeyCode == Keys.Space )
			{
				e.Handled = true;
				SwitchFullscreen();
			}
			else if( e.KeyCode == Keys.Escape )
			{
				e.Handled = true;
				Close();
			}
		}
		
		
		/// <summary>
		/// Wheel up goes to the previous image and wheel down to the next; a zero delta does
		/// nothing.
		/// </summary>
		protected override void OnMouseWheel( MouseEventArgs e )
		{
			if( e.Delta > 0 )
			{
				OnPrevious();
			}
			if( e.Delta < 0 )
			{
				OnNext();
			}
		}
		
		private void OnPrevious()
		{
			GotoPrevious( true );
		}
		
		/// <summary>
		/// Any backward move ends a running slideshow. The ping plays when no previous image
		/// exists, but navigation is still requested. Holding Shift, Control or Alt jumps a whole
		/// series instead of one image.
		/// </summary>
		private void GotoPrevious( bool slideShowControl )
		{
			ImageList.PreloadingStart();
			SlideShowCancel();
			if( !ImageList.IsPrevious() )
			{
				WinUtil.PlayPingSound();
			}

			if( slideShowControl && ModifierShift() )
			{
				ImageList.NavigatePreviousSeries();
			}
			else
			{
				ImageList.NavigatePrevious();
			}

			UpdatePreviousNextEnabled();
		}


		/// <summary>
		/// True when any of Shift, Control or Alt is held, not only Shift.
		/// </summary>
		private bool ModifierShift()
		{
			Keys xmod = ModifierKeys;
			return ( xmod & Keys.Shift ) != 0 || ( xmod & Keys.Control ) != 0 || ( xmod & Keys.Alt ) != 0;
		}


		/// <summary>
		/// Slideshow step: passes true so the slideshow is not cancelled, and false so held
		/// modifier keys cannot make it jump a series.
		/// </summary>
		private void OnAutoSwitch()
		{
			GotoNext( true, false );
		}


		private void OnNext()
		{
			GotoNext( false, true );
		}
		
		/// <summary>
		/// A manual step (OnNext) passes false and so cancels any running slideshow; only
		/// OnAutoSwitch keeps it going.
		/// </summary>
		private void GotoNext( bool preventAutoSwitch, bool slideShowControl )
		{
			ImageList.PreloadingStart();
			if( !preventAutoSwitch )
			{
				SlideShowCancel();
			}
			if( !ImageList.IsNext() )
			{
				WinUtil.PlayPingSound();
			}

			if( slideShowControl && ModifierShift() )
			{
				ImageList.NavigateNextSeries();
			}
			else
			{
				ImageList.NavigateNext();
			}

			UpdatePreviousNextEnabled();
		}


		private void OnFirst()
		{
			ImageList.PreloadingStart();
			SlideShowCancel();
			ImageList.NavigateStart();
			UpdatePreviousNextEnabled();
		}


		private void OnLast()
		{
			ImageList.PreloadingStart();
			SlideShowCancel();
			ImageList.NavigateEnd();
			UpdatePreviousNextEnabled();
		}
		
		
		private void ExitFullscreen()
		{
			if( m_isFullscreen )
			{
				SwitchFullscreen();
			}
		}
		
		/// <summary>
		/// The top bar and divider are made visible in both directions so leaving full screen never
		/// leaves them hidden. The choice is saved for the next viewer, and the current file is
		/// opened again from m_path so SetImage redoes the layout at the new window size.
		/// </summary>
		private void SwitchFullscreen()
		{
			m_top.Visible = true;
			m_hDivider1.Visible = true;
			if( m_isFullscreen )
			{
				m_isFullscreen = false;
				FormBorderStyle = FormBorderStyle.Sizable;
				WindowState = FormWindowState.Normal;
				m_pictureBox.Dock = DockStyle.None;
			}
			else
			{
				m_isFullscreen = true;
				FormBorderStyle = FormBorderStyle.None;
				WindowState = FormWindowState.Maximized;
				m_pictureBox.Dock = DockStyle.None;
			}
			
			m_itemFullscreen.Checked = m_isFullscreen;
			AppConfig.Instance.SetImageFullscreen( m_isFullscreen );
			
			OpenImage( m_path, null, m_idxCurrent, m_idxTotal );
			
			if( FullscreenModeChanged != null )
			{
				FullscreenModeChanged( m_isFullscreen );
			}
		}
	
	
		private void miFullscreen_Click( object sender, System.EventArgs e )
		{
			SwitchFullscreen();
		}

		private void miExit_Click( object sender, System.EventArgs e ) 
		{
			Close();
		}


		private void cm_Popup( object sender, System.EventArgs e )
		{
			m_miFullscreen.Checked = m_isFullscreen;
		}

		private void miDelete_Click( object sender, System.EventArgs e )
		{
			Delete();
		}

		/// <summary>
		/// After confirmation, the viewer moves to the next image first. If m_path is empty or
		/// unchanged afterwards, nothing else is left to show and the window closes. The file is
		/// then taken out of the list and moved to the recycle bin.
		/// </summary>
		private void Delete()
		{
			if( MessageBox.Show( this, m_res["Delete Message"], m_res["Delete Title"], MessageBoxButtons.YesNo, MessageBoxIcon.Question ) != DialogResult.Yes )
			{
				return;
			}
			if( m_path != null && m_path.Length > 0 )
			{
				string path = m_path;
				OnNext();
				if( m_path == "" || m_path == path )
				{
					// If there is no image to switch to, the new image will be the same
					// that is going to be deleted.
					Close();
				}
				ImageList.RemoveFile( path );
				FileUtil.DeleteRecycleBin( path );
			}
		}

		private void pictureBox_MouseDown( object sender, System.Windows.Forms.MouseEventArgs e )
		{
			m_mouseButton = e.Button;
			
			// Middle mouse button closes the viewer.
			if( (int)e.Button == (int)MouseButtons.Middle )
			{
				Close();
			}
			// The side buttons navigate between the images.
			else if( (int)e.Button == (int)MouseButtons.XButton1 )
			{
				OnNext();
			}
			else if( (int)e.Button == (int)MouseButtons.XButton2 )
			{
				OnPrevious();
			}
		}
		
		
		/// <summary>
		/// Turns slideshow mode on (it toggles, so it assumes the mode was off), then opens the
		/// first image the list marks as missing. The switch flag is cleared so the slideshow
		/// thread waits for that image's OnOpen.
		/// </summary>
		public void StartSlideshow()
		{
			SetSlideShowMode( true );
			
			m_bSlideShowSwitch = false;
			ImageList.NavigateFirstMissingFile();
			ImageList.OpenSelected();
		}
		
		private void ButtonEvent_GotoPrevious( System.Object sender, System.EventArgs e )
		{
			OnPrevious();
		}

		private void ButtonEvent_GotoNext( System.Object sender, System.EventArgs e )
		{
			OnNext();
		}

		private void ButtonEvent_Fullscreen( System.Object sender, System.EventArgs e )
		{
			SwitchFullscreen();
		}

		private void ButtonEvent_Slideshow( System.Object sender, System.EventArgs e )
		{
			SetSlideShowMode( true );
		}

		public void UpdatePreviousNextEnabled()
		{
			m_itemPrevious.Enabled = ImageList.IsPrevious();
			m_itemNext.Enabled = ImageList.IsNext();
			m_btns.Invalidate();
		}
		
		/// <summary>
		/// Toggles slideshow mode; the argument only matters when switching on. With reset true the
		/// first advance waits a full delay from now; with false it comes at once. The worker
		/// thread is created on first use, and the list is rewound to the start when no next image
		/// exists. The pulse wakes the worker to re-check the new state.
		/// </summary>
		private void SetSlideShowMode( bool reset )
		{
			m_isSlideShowMode = !m_isSlideShowMode;
			m_itemSlideshow.Checked = m_isSlideShowMode;
			if( m_isSlideShowMode )
			{
				ImageList.PreloadingStart();
				lock( this )
				{
					if( reset )
					{
						m_slideShowLastSwitch = DateTime.Now;
					}
					else
					{
						m_slideShowLastSwitch = DateTime.MinValue;
					}
					m_bSlideShowSwitch = true;
					if( m_slideShowRunnable == null )
					{
						m_slideShowRunnable = new SlideShowRunnable( this );
					}
					if( !ImageList.IsNext() )
					{
						ImageList.NavigateStart();
					}
					Monitor.PulseAll( this );
				}
			}
		}
		
		void SlideShowCancel()
		{
			if( m_isSlideShowMode )
			{
				SetSlideShowMode( false );
			}
		}


		/// <summary>
		/// Background worker for the slideshow. It sleeps on the viewer's monitor until the mode is
		/// on and an image has been opened. It waits out the rest of the configured delay, then
		/// posts the advance to the main thread. At the end of the list it posts slideshow cancel
		/// and full-screen exit instead.
		/// </summary>
		private class SlideShowRunnable
		{
			const int IDLE_TIME_STEP_MINIMUM = 50;

			ImageViewer m_gui;
			volatile bool m_shutdown = false;
			
			public SlideShowRunnable( ImageViewer gui )
			{
				m_gui = gui;
				
				ThreadUtil.StartThread( "ImageViewerSlideshow", new ThreadStart( this.OnRun ) );
			}
			
			public void Shutdown()
			{
				lock( m_gui )
				{
					m_shutdown = true;
					Monitor.PulseAll( m_gui );
				}
			}
			
			private void OnRun()
			{
				try
				{
					while( true )
					{
						bool showImage = false;
						lock( m_gui )
						{
							if( m_shutdown )
							{
								break;
							}
							// Idle until SetSlideShowMode or OnOpen pulses; the loop then
							// re-checks from the top.
							if( !m_gui.m_isSlideShowMode || !m_gui.m_bSlideShowSwitch )
							{
								Monitor.Wait( m_gui );
								continue;
							}
							
							if( m_gui.m_slideShowLastSwitch != DateTime.MinValue )
							{
								// Example: delay 5000 ms and 1200 ms since the last switch gives
								// toGo 3800, so it waits 3800 ms; 50 ms or less left means advance
								// at once.
								int iSince = (int)( DateTime.Now - m_gui.m_slideShowLastSwitch ).TotalMilliseconds;
								int delay = AppConfig.Instance.GetSlideshowWaitTime();
								int toGo = delay - iSince;
								if( toGo > IDLE_TIME_STEP_MINIMUM )
								{
									Monitor.Wait( m_gui, toGo );
								}
							}
							
							// ... check again.
							if( !m_gui.m_bSlideShowSwitch || m_shutdown )
							{
								continue;
							}

							showImage = !m_shutdown
								&& m_gui.m_bSlideShowSwitch && m_gui.m_isSlideShowMode;

							if( showImage )
							{
								// Cleared while still holding the lock, so this image triggers at
								// most one advance; the BeginInvoke calls below run without the
								// lock so the UI thread is never blocked by this thread.
								m_gui.m_bSlideShowSwitch = false;
							}
						}
						
						// Now we can wait for the next image to show without
						// holding a lock.
						
						if( showImage )
						{
							if( m_gui.ImageList.IsNext() )
							{
								try
								{
									ZalraDor.Instance.BeginInvoke( new ThreadStart( m_gui.OnAutoSwitch ) );
								}
								catch( Exception )
								{
								}
							}
							else
							{
								try
								{
									ZalraDor.Instance.BeginInvoke( new ThreadStart( m_gui.SlideShowCancel ) );
								}
								catch( Exception )
								{
								}
								try
								{
									ZalraDor.Instance.BeginInvoke( new ThreadStart( m_gui.ExitFullscreen ) );
								}
								catch( Exception )
								{
								}
							}
						}
					}
				}
				catch( Exception x )
				{
					AppLog.Log( "ImageViewerPreloadThread.OnRun", x );
				}
			}
		}

		/// <summary>
		/// Stops the slideshow thread and the list's preloading before the current image is
		/// disposed.
		/// </summary>
		private void ImageViewer_Closing( object sender, System.ComponentModel.CancelEventArgs e )
		{
			try { if( m_slideShowRunnable != null ) { m_slideShowRunnable.Shutdown(); } } catch( Exception ) {}
			try { ImageList.PreloadingCancel(); } catch( Exception ) {}
						
			try { if( m_pictureBox.Image != null ) { m_pictureBox.Image.Dispose(); } } catch( Exception ) {}
			try { m_wait.Visible = false; } catch( Exception ) {}
		}

		private void m_btns_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			this_KeyDown( sender, e );
		}

		private void CloseButton_KeyDown( object sender, System.Windows.Forms.KeyEventArgs e )
		{
			this_KeyDown( sender, e );
		}

		private void CloseButtonClicked( object sender, System.EventArgs e )
		{
			Close();
		}

		private void m_top_DoubleClick( object sender, System.EventArgs e )
		{
			ButtonEvent_Fullscreen( sender, e );
		}

		private void PictureBoxOnDoubleClick( object sender, System.EventArgs e )
		{
			if( (int)m_mouseButton == (int)MouseButtons.Left )
			{
				Close();
			}
		}

		private void lblTitle_DoubleClick( object sender, System.EventArgs e )
		{
			ButtonEvent_Fullscreen( sender, e );
		}


		private void ImageViewer_Resize( object sender, System.EventArgs e )
		{
			ResizeImage();
			Refresh();
		}

		/// <summary>
		/// Polls the cursor every 200 ms. Any movement fades the top bar in. In full screen, after
		/// 3000 ms without movement and with the cursor outside the bar, it fades the bar out.
		/// </summary>
		private void mouseTimer_Tick( object sender, System.EventArgs e )
		{
			if( IsDisposed )
			{
				return;
			}
			
			Point n = Cursor.Position;
			if( !n.Equals( m_mouseLocationLast ) )
			{
				m_mouseLocationLast = n;
				m_mouseLocationLastTime = DateTime.Now;
				m_top.WxWidgetsControl.ShowWithEffect( ShowEffect.Blend, 500 );
				m_hDivider1.Visible = true;
			}
			else
			{
				if( (DateTime.Now - m_mouseLocationLastTime).TotalMilliseconds > SLIDE_MOVE_IDLE_TIME && m_isFullscreen )
				{
					if( !m_top.ClientRectangle.Contains( m_top.PointToClient( n ) ) )
					{
						m_top.WxWidgetsControl.HideWithEffect( ShowEffect.Blend, 500 );
						m_hDivider1.Visible = false;
					}
				}
			}
		}

		/// <summary>
		/// Fixes the toolbar layout, then marks the form initialized and starts the mouse timer.
		/// Finally it runs any image request held back in m_firstRunnable, so the first image is
		/// laid out with the form's real size.
		/// </summary>
		private void ImageViewer_Load( object sender, System.EventArgs e )
		{
			using( Graphics grX = CreateGraphics() )
			{
				WinUtil.FixLayout( grX, m_btns, m_wait, m_lblTitle );
				m_lblTitle.Width = 2000;
			}
			
			m_initialized = true;

			m_mouseTimer.Start();

			if( m_firstRunnable != null ) {
				m_firstRunnable();
				m_firstRunnable = null;
			}
		}

		/// <summary>
		/// The IImageViewer members pass straight through to the Form base.
		/// </summary>
		bool IImageViewer.IsDisposed
		{
			get
			{
				return base.IsDisposed;
			}
		}

		void IImageViewer.Show()
		{
			base.Show();
		}

		void IImageViewer.BringToFront()
		{
			base.BringToFront();
		}
	}
}
