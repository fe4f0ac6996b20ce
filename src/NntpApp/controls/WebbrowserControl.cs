/*
 * Hosts a WebBrowser that fills the control and exposes navigation by URL string, back, forward
 * and refresh. It reports loading activity through WinUtil.SetBusy. Busy combines a flag, held
 * from the Navigating event to the Navigated event, with the download progress. Because of this,
 * progress reaching its maximum cannot clear busy while a navigation is still pending. Members
 * that touch the browser check it for null and swallow or log its errors instead of throwing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.util;
using _nntp  =NntpApp.nntp;
using NntpApp.tracking;

namespace NntpApp.controls {
	[IgnoreInTrackingPath]
	public class WebbrowserControl : System.Windows.Forms.UserControl{
		private bool showIcons=false;
		private bool showStatusbar=false;
		private bool showURL=false;
		private bool showFavorites=false;
		/// <summary>
		/// Stays null if constructing the browser throws in InitWebBrowser.
		/// </summary>
		private WebBrowser webBrowser=null;
		private bool isNavigating=false;
		private System.ComponentModel.Container components=null;
		public WebbrowserControl() {
			InitializeComponent();
			InitWebBrowser();
		}
		/// <summary>
		/// Show Navigation buttons
		/// </summary>
		public bool ShowIcons {
			get { 
				return showIcons; 
			}
			set {
				// A change is recorded only when the browser exists. Setting the property with no
				// browser leaves the getter returning the old value.
				if (webBrowser!=null && showIcons!=value) {
					showIcons=value;
					try {
					} catch {}
				}
			}
		}
		/// <summary>
		/// Show Statusbar
		/// </summary>
		public bool ShowStatusBar {
			get { 
				return showStatusbar; 
			}
			set {
				if (webBrowser!=null && showStatusbar!=value) {
					showStatusbar=value;
					try {
					} catch {}
				}
			}
		}
		/// <summary>
		/// Show URL
		/// </summary>
		public bool ShowURL {
			get { 
				return showURL; 
			}
			set {
				if (webBrowser!=null && showURL!=value) {
					showURL=value;
					try {
					} catch {}
				}
			}
		}
		/// <summary>
		/// Show Favorites
		/// </summary>
		public bool ShowFavorites {
			get { 
				return showFavorites; 
			}
			set {
				if (webBrowser!=null && showFavorites!=value) {
					showFavorites=value;
					try {
					} catch {}
				}
			}
		}
		/// <summary>
		/// URL
		/// </summary>
		public string URL {
			// Returns null when there is no browser or when reading Url throws, for instance
			// because Url is null.
			get {
				if (webBrowser!=null) {
					try {
						return webBrowser.Url.ToString();
					} catch {}
				}
				return null;
			}
			set {
				// Null is ignored. A string that Uri cannot parse as an absolute URI, such as a
				// bare relative path, is logged rather than thrown.
				if (webBrowser!=null && value!=null) {
					try {
						webBrowser.Url=new Uri(value);
					} catch (Exception e) {
						_nntp.AppLog.Log(e);
					}
				}
			}
		}
		private void InitWebBrowser() {
			try {
				webBrowser=new WebBrowser();
				webBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
				webBrowser.Location = new System.Drawing.Point(0, 0);
				webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
				webBrowser.Name = "webBrowser";
				webBrowser.TabIndex = 0;
				webBrowser.ProgressChanged += new System.Windows.Forms.WebBrowserProgressChangedEventHandler(this.webBrowser_ProgressChanged);
				webBrowser.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser_Navigating);
				webBrowser.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.webBrowser_Navigated);
				this.Controls.Add(webBrowser);
			} catch (Exception e) {
				_nntp.AppLog.Log(e);
			}
		}
		private void webBrowser_Navigating(object sender,System.Windows.Forms.WebBrowserNavigatingEventArgs e) {
			isNavigating=true;
			SetBusy(true);
		}
		private void webBrowser_Navigated(object sender,System.Windows.Forms.WebBrowserNavigatedEventArgs e) {
			isNavigating=false;
			SetBusy(false);
		}
		private void webBrowser_ProgressChanged(object sender, System.Windows.Forms.WebBrowserProgressChangedEventArgs e) {
			// A progress of -1 is skipped, so it neither sets nor clears busy.
			if (e.CurrentProgress==-1) {
				return;
			}
			// For example, 50 of 100 marks busy, while 100 of 100 clears busy unless a navigation
			// is still pending.
			if (e.CurrentProgress<e.MaximumProgress) {
				SetBusy(true);
			} else {
				SetBusy(false);
			}
		} 
		private void SetBusy(bool busy) {
			busy=busy || isNavigating;
			WinUtil.SetBusy(busy);
		}
		public void GoBack() {
			if (webBrowser!=null) {
				try {
					webBrowser.GoBack();
				} catch {}
			}
		}
		public void GoForward() {
			if (webBrowser!=null) {
				try {
					webBrowser.GoForward();
				} catch {}
			}
		}
		public void RefreshURL() {
			if (webBrowser!=null) {
				try {
					webBrowser.Refresh();
				} catch {}
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		private void InitializeComponent() {
			this.SuspendLayout();
			// WebbrowserControl
			this.Name = "WebbrowserControl";
			this.Size = new System.Drawing.Size(584, 440);
			this.VisibleChanged += new System.EventHandler(this.WebbrowserControl_VisibleChanged);
			this.Load += new System.EventHandler(this.WebbrowserControl_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void WebbrowserControl_Load(object sender, System.EventArgs e) {
			// Colours are applied only at runtime, not in the designer.
			if (!DesignMode) {
				WinUtil.InitColors(this);
			}
		}

		private void WebbrowserControl_VisibleChanged(object sender, System.EventArgs e) {
		}

	}
}
