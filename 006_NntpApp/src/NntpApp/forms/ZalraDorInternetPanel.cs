/*
 * Shows a toolbar above an embedded web browser and picks which page the browser shows from the
 * account status and the partner settings. On Load, outside design mode, it subscribes to three
 * application-wide events. It then opens either the create-account page (account disabled, or a
 * trial account that reached its download limit) or the default page. Later account-status events
 * can switch to that page through checkDisabledAccount, which acts once per panel. The
 * accountDisabled flag also stops partner-info changes from replacing the page. Dispose removes
 * the handler delegates kept in fields.
 */
namespace NntpApp.forms {
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Threading;

  using System.Windows.Forms;

  using NntpApp.controls;
  using NntpApp.nntp;
  using NntpApp.nntp.server;
  using NntpApp.util;

  public class ZalraDorInternetPanel : System.Windows.Forms.UserControl {
    /// <summary>
    /// Static, so every panel shares one resource lookup for its toolbar texts.
    /// </summary>
    private static XResource resources = new XResource("UnN.xml");
    private XToolbarItem cmdPartner;
    private XToolbarItem cmdForward;
    /// <summary>
    /// The three handler fields keep the exact delegates added to the static AppEvents events, so
    /// that Dispose can remove them; a static event still holding them would keep the panel
    /// reachable.
    /// </summary>
    private PartnerInfoChangedHandler PartnerInfoChangedHandler0;
    private AccountStatusChangedHandler StatusChangedHandler0;
    private AccountChangedHandler onChanged;
    private controls.XToolbar toolbar;
    private controls.WebbrowserControl ctlBrowser;
    private System.ComponentModel.IContainer components;
    /// <summary>
    /// Set only by checkDisabledAccount and never cleared, so the disabled-account page opens at
    /// most once through that path.
    /// </summary>
    private bool accountDisabled;
    public ZalraDorInternetPanel() {
      //
      // Required for Windows Form Designer support
      //
      components = null;
      accountDisabled = false;

      try {
        // This call is required by the Windows.Forms Designer.
        InitializeComponent();
      } catch (Exception ex) {
        AppLog.Log(ex);
        // A bare throw rethrows the logged exception with its original stack trace.
        throw ;
      }

      // Must follow InitializeComponent, which creates the toolbar this fills.
      initToolbar();
      
      WinUtil.InitColors(this);
    }

    private void initToolbar() {
      // setup back/forward buttons
      //
      toolbar.AddItem(null, Images.ArrowLeftGreen24, new EventHandler(CmdBack));
      toolbar.AddItem(null, Images.ArrowRightGreen24, new EventHandler(CmdForward));
      
      
      int yOffset = 2;

      // Set before the text items are added; the two arrow items above were added with an image
      // and no text.
      toolbar.SetDefaultStyle(XToolbarStyle.Text);
      XToolbarItem item = toolbar.AddItem(resources.TranslateAppName(resources["LogoText"], true), null, new EventHandler(CmdLogo));
      item.OffsetY = yOffset;
      item.OffsetX = 5;

      cmdPartner = toolbar.AddItem(resources["PartnerText"], null, new EventHandler(CmdPartner));
      // Hidden until an account is configured; updateLoggedInAccountName re-evaluates this after
      // AccountChanged.
      cmdPartner.Visible = AppConfig.Instance.IsAccountConfigured;
      
      
      cmdPartner.OffsetY = yOffset;

      item = toolbar.AddItem(resources["SupportText"], null, new EventHandler(CmdSupport));
      item.OffsetY = yOffset;

      item = toolbar.AddItem(resources["MyAccountText"], null, new EventHandler(CmdAccount));
      item.OffsetY = yOffset;

      cmdForward = toolbar.AddItem(null, null, new EventHandler(CmdRoundedCornerLink));
      // Starts hidden with no text; openDefaultURL gives it the partner link title and shows it
      // when a partner link exists.
      cmdForward.Visible = false;
      cmdForward.OffsetY = yOffset;

      GraphicsUtil.InitDefaultToolbar(toolbar);
      
    }

    /// <summary>
    /// Fallback page for the logo item and for when the partner has no link URL.
    /// </summary>
    private string getDefaultUrl() {
      return "http://www.isp.example";
    }

    /// <summary>
    /// Each public Open method hands its private counterpart to
    /// ThreadUtilWindows.RunInMainThreadNoWait with this control, instead of touching the browser
    /// directly.
    /// </summary>
    public void OpenDisabledAccountURL() {
      ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(openDisabledAccountURL));
    }

    public void OpenAccountRenewalURL() {
      ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(openAccountRenewalURL));
    }

    public void OpenSupportURL() {
      ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(openSupportURL));
    }

    public void OpenAccountURL() {
      ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(openAccountURL));
    }

    public void OpenUpgradeURL() {
      ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(openUpgradeURL));
    }

    private void checkDisabledAccount() {
      // The guard makes repeated Disabled or LimitReached events navigate only on the first one.
      if (!accountDisabled) {
        accountDisabled = true;
        OpenDisabledAccountURL();
      }
    }
    protected override void Dispose( bool disposing ) {
      if( disposing ) {
        // The handlers are only created on Load outside design mode, so any of them may still be
        // null here.
        if (PartnerInfoChangedHandler0 != null)
          AppEvents.PartnerInfoChanged -= PartnerInfoChangedHandler0;
        if (StatusChangedHandler0 != null)
          AppEvents.AccountStatusChanged -= StatusChangedHandler0;
        if (onChanged != null)
          AppEvents.AccountChanged -= onChanged;
        
        if(components != null)
          components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.toolbar = new NntpApp.controls.XToolbar();
      this.ctlBrowser = new NntpApp.controls.WebbrowserControl();
      this.SuspendLayout();
      // 
      // toolbar
      // 
      this.toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.toolbar.BackColor = System.Drawing.SystemColors.Control;
      this.toolbar.BoundsSpacing = 2;
      this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.toolbar.ItemSpacing = 10;
      this.toolbar.Location = new System.Drawing.Point(0, 0);
      this.toolbar.MarginBottom = 5;
      this.toolbar.MarginLeft = 10;
      this.toolbar.MarginRight = 10;
      this.toolbar.MarginTop = 5;
      this.toolbar.Name = "toolbar";
      this.toolbar.Size = new System.Drawing.Size(768, 40);
      this.toolbar.TabIndex = 1;
      // 
      // ctlBrowser
      // 
      this.ctlBrowser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Top) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.ctlBrowser.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
      this.ctlBrowser.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
      this.ctlBrowser.Location = new System.Drawing.Point(0, 40);
      this.ctlBrowser.Name = "ctlBrowser";
      this.ctlBrowser.ShowFavorites = false;
      this.ctlBrowser.ShowIcons = false;
      this.ctlBrowser.ShowStatusBar = false;
      this.ctlBrowser.ShowURL = false;
      this.ctlBrowser.Size = new System.Drawing.Size(768, 408);
      this.ctlBrowser.TabIndex = 2;
      this.ctlBrowser.URL = null;
      // 
      // UnWebbrowserPanel
      // 
      this.Controls.Add(this.ctlBrowser);
      this.Controls.Add(this.toolbar);
      this.Name = "UnWebbrowserPanel";
      this.Size = new System.Drawing.Size(768, 448);
      this.Load += new System.EventHandler(this.UnWebbrowserPanel_Load);
      this.ResumeLayout(false);

    }
    #endregion

    #region Events

    private void UnWebbrowserPanel_Load(object sender, System.EventArgs e) {
      if (!DesignMode) {
        StatusChangedHandler0 = new AccountStatusChangedHandler(AppEvents_AccountStatusChanged);
        AppEvents.AccountStatusChanged += StatusChangedHandler0;

        PartnerInfoChangedHandler0 = new PartnerInfoChangedHandler(AppEvents_PartnerInfoChanged);
        AppEvents.PartnerInfoChanged += PartnerInfoChangedHandler0;

        onChanged = new AccountChangedHandler(AppEvents_AccountChanged);
        AppEvents.AccountChanged += onChanged;

        // A trial account at its download limit gets the create-account page; a non-trial account
        // at the same limit gets the default page.
        if (AccountStatusUpdater.Instance.IsAccountDisabled || (AccountStatusUpdater.Instance.DownloadLimitReached && AppConfig.Instance.IsTrialAccount))
          checkDisabledAccount();
        else
          openDefaultURL();
      }
    }

    private void AppEvents_AccountChanged() {
      // Runs updateLoggedInAccountName through ZalraDor.Instance with RunInMainThreadWait, so the
      // event raiser blocks until the toolbar is updated.
      ThreadUtilWindows.RunInMainThreadWait(ZalraDor.Instance, new ThreadStart(updateLoggedInAccountName));
    }

    private void AppEvents_AccountStatusChanged(AccountStatusEnum status, long limit, bool isFlatrate) {
      // Only these three statuses switch the page; the limit and isFlatrate arguments are ignored.
      if (status == AccountStatusEnum.Disabled ||
        (status == AccountStatusEnum.LimitReached && AppConfig.Instance.IsTrialAccount) ||
        (status == AccountStatusEnum.CreditCardEarlyExpiraton))
        checkDisabledAccount();
    }


    public void CmdBack(object sender, EventArgs ev) {
      // Navigation errors, such as having no history to go back to, are swallowed so a toolbar
      // click cannot throw.
      try {
        ctlBrowser.GoBack();
      } catch { }
    }

    public void CmdForward(object sender, EventArgs ev) {
      try {
        ctlBrowser.GoForward();
      } catch { }
    }

    private void CmdRefresh(object a, EventArgs b) {
      try {
        ctlBrowser.RefreshURL();
      } catch { }
    }

    private void CmdLogo(object a, EventArgs b) {
      setUrl(getDefaultUrl());
    }

    private void CmdPartner(object a, EventArgs b) {
      setAuthenticatedUrl("http://www.isp.example/News/PartnerSitesIntro.php");
    }

    private void CmdSupport(object a, EventArgs b) {
      setUrl("http://www.isp.example/help");
    }

    private void CmdAccount(object a, EventArgs b) {
      openAccountURL();
    }

    private void CmdRoundedCornerLink(object a, EventArgs b) {
      setUrl(Partner.Instance.GetLinkURL());
    }

    private void setUrl(String url0) {
      // Null or empty URLs, for example a partner without a link, leave the current page
      // unchanged.
      if (StringUtil.IsEmpty(url0))
        return;

      try {
        ctlBrowser.URL = url0;
      } catch (Exception ex) {
        // Failures are logged rather than rethrown, so the event handlers that call this keep
        // running.
        AppLog.Log("ZalraDorInternetPanel::setUrl failed", ex);
      }
    }
    
    private void setAuthenticatedUrl(String url0) {
      // AppConfig adds the website authentication parameters to the URL before navigation.
      setUrl(NntpApp.nntp.AppConfig.Instance.AppendWebsiteAuthParameters(url0));
    }

    private void AppEvents_PartnerInfoChanged() {
      try {
        // Both checks keep the disabled or trial-finished page from being overwritten by the
        // partner page.
        if (accountDisabled)
          return;
        if (AccountStatusUpdater.Instance.IsAccountDisabled) {
          //return so we will not overwrite trial finished page 
          return;
        }
        if (this.InvokeRequired) {
          // Invoke blocks the raising thread until openDefaultURL has run on the control's thread.
          Invoke(new ThreadStart(openDefaultURL));
        } else {
          openDefaultURL();
        }
      } catch { }
    }
    #endregion

    #region Open URL

    private void openDefaultURL() {
      try {
        String linkURL = Partner.Instance.GetLinkURL();
        String linkTitle = Partner.Instance.GetLinkTitle();
        // An empty partner link hides and clears the forward item and falls back to the default
        // page; otherwise the item gets the link title and the browser opens the link.
        if (StringUtil.IsEmpty(linkURL)) {
          cmdForward.Text = null;
          cmdForward.Visible = false;
          setUrl(getDefaultUrl());
        } else {
          cmdForward.Text = linkTitle;
          cmdForward.Visible = true;
          setUrl(linkURL);
        }
        // Repaints the toolbar so the changed visibility and text of the forward item show.
        toolbar.Invalidate();
      } catch { }
    }

    private void openDisabledAccountURL() {
      // The disabled-account page comes from Partner.Instance.GetCreateAccountURL().
      setUrl(Partner.Instance.GetCreateAccountURL());
    }

    private void openAccountRenewalURL() {
      setAuthenticatedUrl("http://www.isp.example/activate");
    }

    private void openSupportURL() {
      setUrl("http://forum.isp.example/board/board.php?boardid=p485");
    }

    private void openAccountURL() {
      setAuthenticatedUrl("http://www.isp.example/account");
    }

    private void openUpgradeURL() {
      setAuthenticatedUrl("http://www.isp.example/upgrade");
    }

    #endregion

    private void updateLoggedInAccountName() {
      if (cmdPartner != null) {
        // Re-reads IsAccountConfigured after an account change and repaints so the partner item
        // appears or disappears.
        cmdPartner.Visible = AppConfig.Instance.IsAccountConfigured;
        toolbar.Invalidate();
      }
    }
  }
}
