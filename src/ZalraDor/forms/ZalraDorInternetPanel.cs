/*
 * Pairs a navigation toolbar with an embedded web browser. The browser shows either a partner
 * promotion link or the client start page, and the user is sent to an account-creation page when
 * the main account is disabled or limited. On Load the panel subscribes to three app-wide events
 * and picks the first page; Dispose unsubscribes them. The public Open*URL methods queue private
 * T-prefixed workers onto the main thread without waiting, and each worker builds a URL from
 * settings before calling Open. The redirectedToPlugin flag is shared by these paths: it keeps
 * InitAccount's redirect to at most one per panel and stops later partner changes from replacing
 * the page.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using NntpApp;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.tracking;
using Nntp = NntpApp.nntp;

namespace ZalraDor.forms {

	[IgnoreInTrackingPath]
	public class ZalraDorInternetPanel : UserControl {

		private static XResource resToolbarFontBold = new XResource("FontVeryBold");

		/// <summary>
		/// Created on the first OpenDisabledAccountURL call and then reused by every panel
		/// instance; this works because its target, TOpenDisabledAccountURL, is static.
		/// </summary>
		private static ThreadStart threadOpenAccountCreationPageURL;

		private XToolbarItem tbiPromotion;
		private XToolbarItem tbiAccount;
		private Nntp.PartnerInfoChangedHandler partnerInfoChangedHandler;
		private Nntp.AccountStatusChangedHandler accountStatusChangedHandler;
		private Nntp.AccountChangedHandler accountChangedHandler;

		private XToolbar toolbar;
		private WebbrowserControl browserControl;
		private IContainer components;
		/// <summary>
		/// Set by InitAccount and read by OnPartnerInfoChanged; once true it is never reset.
		/// </summary>
		private bool redirectedToPlugin;

		public WebbrowserControl BrowserControl {
			get { return browserControl; }
		}

		public ZalraDorInternetPanel() {
			// Errors from building the child controls are logged and rethrown, so construction
			// fails instead of going on to InitializeToolbar with no toolbar.
			try {
				InitializeComponent();
			} catch (Exception ex) {
				Nntp.AppLog.Log(ex);
				throw;
			}
			InitializeToolbar();
			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Every condition must hold: an account is configured, it is neither an extra nor a trial
		/// account, and the main account is valid.
		/// </summary>
		private bool IsAccountButtonVisible {
			get {
				return Nntp.AppConfig.Instance.IsAccountConfigured
					&& !Nntp.AppConfig.Instance.IsExtraAccount()
					&& !Nntp.AppConfig.Instance.IsTrialAccount
					&& !Nntp.AccountManager.Instance.MainAccount.IsAccountInvalid;
			}
		}

		private void InitializeToolbar() {
			XResource resNavColor = new XResource("DarkGray");

			toolbar.AddItem("Back", resNavColor, null, Images.ArrowLeftGreen24, new EventHandler(CmdBack));
			toolbar.AddItem("Forward", resNavColor, null, Images.ArrowRightGreen24, new EventHandler(CmdForward));

			// The promotion item is drawn 2 units lower than the default position.
			int bannerYOffset = 2;

			toolbar.DefaultStyle = XToolbarStyle.Link;
			// Added with no text or image and kept hidden until JumpToClientStartpage finds a
			// partner link; clicking it opens that link again.
			tbiPromotion = toolbar.AddItem(null, resToolbarFontBold, null, null, new EventHandler(HandleClickPromo));
			tbiPromotion.Visible = false;
			tbiPromotion.OffsetY = bannerYOffset;

			GraphicsUtil.InitDefaultToolbar(toolbar);
		}

		public void OpenDisabledAccountURL() {
			// The null-coalescing assignment builds the static delegate once and reuses it on
			// later calls.
			ThreadUtilWindows.RunInMainThreadNoWait(this, threadOpenAccountCreationPageURL ?? (threadOpenAccountCreationPageURL = new ThreadStart(TOpenDisabledAccountURL)));
		}

		public void OpenManualURL() {
			ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(TOpenManualURL));
		}

		public void OpenClientStartpageURL() {
			ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(TOpenClientStartpageURL));
		}

		public void OpenAccountRenewalURL() {
			ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(TOpenAccountRenewalURL));
		}

		public void OpenSupportURL() {
			ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(TOpenSupportURL));
		}

		public void OpenAccountURL() {
			ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(TOpenAccountURL));
		}

		public void OpenUpgradeURL() {
			ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(TOpenUpgradeURL));
		}

		/// <summary>
		/// Repeated status events call this again, but only the first call queues the account page.
		/// </summary>
		private void InitAccount() {
			if (!redirectedToPlugin) {
				redirectedToPlugin = true;
				OpenDisabledAccountURL();
			}
		}

		/// <summary>
		/// The handlers are removed from the static AppEvents events here; the null checks cover
		/// panels whose Load never subscribed, such as those in design mode.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (partnerInfoChangedHandler != null) Nntp.AppEvents.PartnerInfoChanged -= partnerInfoChangedHandler;
				if (accountStatusChangedHandler != null) Nntp.AppEvents.AccountStatusChanged -= accountStatusChangedHandler;
				if (accountChangedHandler != null) Nntp.AppEvents.AccountChanged -= accountChangedHandler;
				if (components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		// Component Designer generated code
		private void InitializeComponent() {
			this.toolbar = new XToolbar();
			browserControl = new NntpApp.controls.WebbrowserControl();
			SuspendLayout();
			// 
			// toolbar
			// 
			toolbar.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
			toolbar.BoundsSpacing = 2;
			toolbar.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			toolbar.ItemSpacing = 10;
			toolbar.Location = new System.Drawing.Point(0, 0);
			toolbar.MarginBottom = 5;
			toolbar.MarginLeft = 10;
			toolbar.MarginRight = 10;
			toolbar.MarginTop = 5;
			toolbar.Name = "toolbar";
			toolbar.Size = new System.Drawing.Size(768, 40);
			toolbar.TabIndex = 1;
			// 
			// browserControl
			// 
			browserControl.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left)
				| AnchorStyles.Right))));
			browserControl.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
			browserControl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			browserControl.Location = new System.Drawing.Point(0, 40);
			browserControl.Name = "browserControl";
			browserControl.ShowFavorites = false;
			browserControl.ShowIcons = false;
			browserControl.ShowStatusBar = false;
			browserControl.ShowURL = false;
			browserControl.Size = new System.Drawing.Size(768, 408);
			browserControl.TabIndex = 2;
			browserControl.URL = "";
			// 
			// ZalraDorInternetPanel
			// 
			this.Controls.Add(browserControl);
			this.Controls.Add(toolbar);
			Name = "ZalraDorInternetPanel";
			Size = new System.Drawing.Size(768, 448);
			Load += new EventHandler(HandleLoad);
			ResumeLayout(false);
		}

		/// <summary>
		/// Subscription and navigation happen only at run time. For example, a disabled account
		/// redirects, while an account that has reached its download limit but is not a trial loads
		/// the start page.
		/// </summary>
		private void HandleLoad(object sender, EventArgs e) {
			if (!DesignMode) {
				accountStatusChangedHandler = new Nntp.AccountStatusChangedHandler(OnAccountStatusChanged);
				Nntp.AppEvents.AccountStatusChanged += accountStatusChangedHandler;
				partnerInfoChangedHandler = new Nntp.PartnerInfoChangedHandler(OnPartnerInfoChanged);
				Nntp.AppEvents.PartnerInfoChanged += partnerInfoChangedHandler;
				accountChangedHandler = new Nntp.AccountChangedHandler(OnAccountChanged);
				Nntp.AppEvents.AccountChanged += accountChangedHandler;
				if (Nntp.AccountManager.Instance.MainAccount.IsAccountDisabled
					|| (Nntp.AccountManager.Instance.MainAccount.DownloadLimitReached
					&& Nntp.AppConfig.Instance.IsTrialAccount)) {
					InitAccount();
				} else {
					JumpToClientStartpage();
				}
			}
		}

		private void OnAccountChanged() {
			// Marshals onto the main window's thread and blocks the raising thread until the
			// toolbar update finishes.
			ThreadUtilWindows.RunInMainThreadWait(WinUtil.MainWindow.GetControl(), new ThreadStart(OnAccountChangedDo));
		}

		private void OnAccountStatusChanged(Nntp.server.AccountStatusEnum status, long numberOfDaysLeft, bool newsServerModified) {
			// && binds tighter than ||, so the trial check applies only to TrialExpired; Disabled and
			// DownloadLimit redirect for any account type.
			if (status == Nntp.server.AccountStatusEnum.Disabled
				|| status == Nntp.server.AccountStatusEnum.TrialExpired && Nntp.AppConfig.Instance.IsTrialAccount
				|| status == Nntp.server.AccountStatusEnum.DownloadLimit) {
				// The redirect itself is queued onto the main thread by OpenDisabledAccountURL.
				InitAccount();
			}
		}

		public void CmdBack(object sender, EventArgs ev) {
			// Any exception from the browser, for example when there is no history, is swallowed
			// so it never leaves the click handler.
			try { browserControl.GoBack();  } catch { }
		}

		public void CmdForward(object sender, EventArgs ev) {
			try { browserControl.GoForward(); } catch { } 
		}

		private void HandleClickHomepage(object sender, EventArgs ev) {
			OpenClientStartpageURL();
		}

		private void HandleClickSupport(object sender, EventArgs ev) {
			// Built as forum base + language domain + post path + language token, then passed on
			// so the auth parameters are appended.
			string url = Nntp.Settings.UrlForum + ZalradorDomain.GetDomainByLanguage() + Nntp.Settings.UrlForumPost + ZalradorDomain.GetLangToken();
			AddPartnerCodeAndOpenURL(url);
		}

		private void HandleClickFAQ(object sender, EventArgs ev) {
			Open(Nntp.Settings.UrlFaq);
		}

		private void HandleClickSupport1(object sender, EventArgs ev) {
			Open(Nntp.Settings.UrlSupport);
		}

		private void HandleClickPromo(object sender, EventArgs ev) {
			Open(Nntp.server.Partner.Instance.GetLinkURL());
		}

		public void Open(string url) {
			// A null or empty URL is ignored and the current page stays.
			if (StringUtil.IsEmpty(url)) return;
			try {
				browserControl.URL = url;
			} catch (Exception e) {
				Nntp.AppLog.Log("Error in ZalraDorInternetPanel.Open", e);
			}
		}

		private void AddPartnerCodeAndOpenURL(string url) {
			Open(Nntp.AppConfig.Instance.AppendWebsiteAuthParameters(url));
		}

		private void OnPartnerInfoChanged() {
			try {
				// No jump to the start page happens after a redirect has been started or while the
				// account is disabled.
				if (redirectedToPlugin) return;
				if (Nntp.AccountManager.Instance.MainAccount.IsAccountDisabled) return;
				// The event may be raised off the UI thread, so the jump is invoked synchronously
				// on the control's thread.
				if (InvokeRequired) {
					Invoke(new ThreadStart(JumpToClientStartpage));
				} else {
					JumpToClientStartpage();
				}
			} catch { }
		}

		/// <summary>
		/// With a partner link, the promotion item shows its title and the browser opens the link.
		/// Without one, the item is hidden and the settings start page is queued. Errors are
		/// swallowed.
		/// </summary>
		private void JumpToClientStartpage() {
			try {
				string url = Nntp.server.Partner.Instance.GetLinkURL();
				string title = Nntp.server.Partner.Instance.GetLinkTitle();
				if (StringUtil.IsEmpty(url)) {
					tbiPromotion.Text = null;
					tbiPromotion.Visible = false;
					OpenClientStartpageURL();
				} else {
					tbiPromotion.Text = title;
					tbiPromotion.Visible = true;
					Open(url);
				}
				// Repaints the toolbar so the promotion item's change in text or visibility shows.
				toolbar.Invalidate();
				} catch { }
		}

		/// <summary>
		/// Goes through WinUtil.OpenURL instead of this panel's Open, so it needs no instance.
		/// </summary>
		private static void TOpenDisabledAccountURL() {
			WinUtil.OpenURL(Nntp.server.Partner.Instance.GetCreateAccountExternalURL());
		}

		private void TOpenManualURL() {
			Open(Nntp.Settings.UrlManual);
		}

		private void TOpenClientStartpageURL() {
			Open(Nntp.Settings.UrlClientStartpage);
		}

		private void TOpenAccountRenewalURL() {
			string url = Nntp.Settings.UrlForum + ZalradorDomain.GetDomainByLanguage() + Nntp.Settings.UrlForumRenewal;
			AddPartnerCodeAndOpenURL(url);
		}

		private void TOpenSupportURL() {
			Open(Nntp.Settings.UrlSupport);
		}

		private void TOpenAccountURL() {
			string url = Nntp.Settings.UrlForum + ZalradorDomain.GetDomainByLanguage() + Nntp.Settings.UrlForumCreateAnAccount + ZalradorDomain.GetLangToken();
			AddPartnerCodeAndOpenURL(url);
		}

		private void TOpenUpgradeURL() {
			string url = Nntp.Settings.UrlForum + ZalradorDomain.GetDomainByLanguage() + Nntp.Settings.UrlForumUpgradeAccount + ZalradorDomain.GetLangToken();
			AddPartnerCodeAndOpenURL(url);
		}

		/// <summary>
		/// Runs on the main thread through OnAccountChanged and only updates the account item when
		/// one exists.
		/// </summary>
		private void OnAccountChangedDo() {
			if (tbiAccount != null) {
				tbiAccount.Visible = IsAccountButtonVisible;
				toolbar.Invalidate();
			}
		}
	}
}
