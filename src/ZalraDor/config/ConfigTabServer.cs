/*
 * A settings tab for the account login and password, the interface language and the search server.
 * CfgLoad fills the fields from stored config, CfgValidate checks their content, and CfgSave
 * stores changes. When the credentials changed, CfgSave queries the account status over RPC; on a
 * rejecting status it restores the previous credentials, saves them and rethrows. The static
 * ConfigureNewAccount runs the same status check without the tab and reports the outcome as a
 * bool. curLogin and curPassword, set in CfgLoad, are the baseline CfgSave compares against and
 * rolls back to, so CfgLoad must run before CfgSave.
 */
namespace ZalraDor.config
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;
  using NntpApp.config;
  using NntpApp.forms;
  using NntpApp.nntp;
  using NntpApp.nntp.config;
  using NntpApp.nntp.server;
  using NntpApp.search;
  using NntpApp.util;
  using ZalraDor;

  //--------------------------------------------
  public class ConfigTabServer:ConfigTab
  {
    /// <summary>
    /// The prefix is empty, so every lookup uses a full key; the static ConfigureNewAccount also
    /// reads messages through this field.
    /// </summary>
    private static XResource r = new XResource("");
    /// <summary>
    /// Holds the value read in CfgLoad, with null turned into "". CfgSave compares the trimmed text
    /// boxes against it and restores it when the server rejects the new credentials.
    /// </summary>
    private string curLogin;        // config-value  
    private string curPassword;     // config value
    /// <summary>
    /// Stays null when no list entry matches Settings.Language, which keeps the restart hint hidden
    /// in cbLang_SelectedIndexChanged.
    /// </summary>
    private Lang curLang = null;    // original config lang or null  

    private TextBox tbPassword;
    private TextBox tbLogin;
    private Label labPassword;
    private Label labLogin;
    private Label labAppName;
    private Label labAccount;
    private ComboBox cbLang;
    private Label labLang;
    private ComboBox cbSrchServ;
    private Label labSearchServ;
    private System.ComponentModel.IContainer components;

		//------------------------------------------
		public ConfigTabServer()
		{
			this.components = null;
			InitializeComponent();
			labAppName.Text = r.TranslateAppName(r["ConfigTabServer"+".Title.AccountLabel"], false);
			labLogin.Text = r["ConfigTabServer.Title.Login"];
			labPassword.Text = r["ConfigTabServer.Title.Password"];

			WinUtil.Translate(r, new Control[] { this.labAccount, this.labLang, this.labSearchServ } );
			// Search servers are added once here, while languages are added on each CfgLoad.
			initSearchServer();
		}

		//------------------------------------------
		private void initSearchServer()
		{
			foreach (SearchServer s in SearchServer.List) {
				// The items are SearchServer objects, so CfgLoad can select the configured one
				// directly and CfgSave can read it back with a cast.
				cbSrchServ.Items.Add(s);
			}
		}

		//------------------------------------------
		private void initLanguages()
		{
			Lang[] langs = new Lang[] {
				new Lang("en",r["ConfigTabServer.Title.Language.English"]),
				new Lang("de",r["ConfigTabServer.Title.Language.German"]),
				new Lang("fr",r["ConfigTabServer.Title.Language.French"]),
				new Lang("es",r["ConfigTabServer.Title.Language.Spanish"]),
				new Lang("it",r["ConfigTabServer.Title.Language.Italian"]),
				new Lang("nl",r["ConfigTabServer.Title.Language.Dutch"]),
				new Lang("sv",r["ConfigTabServer.Title.Language.Swedish"]),
				new Lang("da",r["ConfigTabServer.Title.Language.Danish"]),
				new Lang("no",r["ConfigTabServer.Title.Language.Norwegian"]),
				new Lang("pl",r["ConfigTabServer.Title.Language.Polish"]),
			};

			// Reset before matching, so a setting that matches no entry leaves the restart hint
			// disabled.
			curLang = null;
			foreach (Lang l in langs) {
				cbLang.Items.Add(l);
			}
			{
				// Matching is by prefix and the first entry wins; for example "de-AT" lowercases
				// to "de-at", which starts with "de", so German is selected.
				string l = Settings.Language.ToLower();
				foreach (Lang ln in langs)
				{
					if ( l.StartsWith(ln.code.ToLower()) ) {
						cbLang.SelectedItem = ln;
						curLang = ln;
						break;
					}
				}
			}
		}

		//------------------------------------------
		public void ConfigAccount(string user, string password)
		{
			// Only fills the text boxes; nothing is stored until CfgSave runs.
			tbLogin.Text = user;
			tbPassword.Text = password;
		}

		//------------------------------------------
		public override void CfgLoad()
		{
			curLogin = AppConfig.Instance.GetLogin();
			// Null becomes "" so that an empty text box does not count as a change in CfgSave.
			if (curLogin == null) curLogin = "";
			curPassword = PlatformSpecific.Instance.GetPassword();
			if (curPassword == null) curPassword = "";

			tbLogin.Text = curLogin;
			tbPassword.Text = curPassword;
			initLanguages();

			this.cbSrchServ.SelectedItem = SearchServer.GetConfigSearchServer();
		}

		//------------------------------------------
		public override void CfgValidate()
		{
			// Both fields empty is accepted and clears the account. Once either field has text,
			// both are required; "User42" with an empty password fails on PasswordEmpty.
			string login = tbLogin.Text.Trim();
			string pswd = tbPassword.Text.Trim();
			if (StringUtil.IsNotEmpty(login) || StringUtil.IsNotEmpty(pswd))
			{
				if ( StringUtil.IsEmpty(login) ) {
					throw new NntpApp.nntp.config.ConfigException(r["ConfigTabServer.Warning.LoginEmpty"],tbLogin);
				}
				// The login must start with "user", in any case, as the account wizard makes it.
				if ( !login.ToLower().StartsWith("user") ) {
					throw new ConfigException(r["ConfigTabServer.Warning.LoginD"],tbLogin);
				}
				if ( StringUtil.IsEmpty(pswd) ) {
					throw new ConfigException(r["ConfigTabServer.Warning.PasswordEmpty"],tbPassword);
				}
			}
		}

		//------------------------------------------
		public override void CfgSave()
		{
			bool isSomewhereElse;
			string login = tbLogin.Text.Trim();
			string pswd = tbPassword.Text.Trim();
			// Only a credential change triggers the status query; otherwise the method goes
			// straight to saving the search server and language.
			if (curLogin != login || curPassword != pswd)
			{
				// The new credentials are stored before the query, and the catch block below puts
				// curLogin and curPassword back if they are rejected.
				AppConfig.Instance.SetLogin(login, pswd);

				AccountStatusEnum status;
				long certificateExpirationDate = 0;
				if (StringUtil.IsNotEmpty(login) && StringUtil.IsNotEmpty(pswd) )
				{
					// The busy state is cleared in finally. Any exception from the query is logged
					// and becomes OtherError, so it is not propagated here.
					WinUtil.SetBusy(this,true);
					try {
						using(RpcClient client = new RpcClient()) {
							status = client.GetAccountStatus(out certificateExpirationDate, out isSomewhereElse);
						}
					} catch ( Exception e ) {
						status = AccountStatusEnum.OtherError;
						AppLog.Log(e);
					} finally {
						WinUtil.SetBusy(this,false);
					}
				}
				else
				{
					status = AccountStatusEnum.LoginAndPasswordEmpty;
				}

				// Each ConfigException thrown below, and any other exception in this block, passes
				// through the catch. The catch restores and saves the old credentials, then
				// rethrows to the caller.
				try
				{
					if ( status == AccountStatusEnum.InvalidName
						|| status == AccountStatusEnum.PasswordIncorrect )
					{
						tbLogin.Focus();
						AppCommands.Instance.ShowAccountInvalidInfo();
						throw new ConfigException();  // revert & go back
					}

					// OK and LoginAndPasswordEmpty match no branch here, so both leave the new
					// credentials in place without a message.
					if ( status == AccountStatusEnum.OK )
					{
						// handled by caller
					}
					else if ( status == AccountStatusEnum.NotExists)
					{
						AppCommands.Instance.ShowAccountNotExistsInfo();
						throw new ConfigException();  // revert & go back
					}
					else if (
						status == AccountStatusEnum.Disabled
						|| status == AccountStatusEnum.TrialExpired )
					{
						AppCommands.Instance.ShowAccountDisabledInfo();
						throw new ConfigException();  // revert & go back
					}
					else if ( status == AccountStatusEnum.IpInUse )
					{
						using (InfoMultipleTestAccountForm f = new InfoMultipleTestAccountForm())
						{
							f.ShowDialog();
						}
						throw new ConfigException();  // revert & go back
					}
					else if ( status == AccountStatusEnum.OtherError )
					{
						// Unlike the other rejections, this one carries a message built from the
						// NotInternet title and its second text.
						throw new ConfigException(
							r.GetString("winmsg.NotInternet."+"Title")+"\n\n"+
							r.GetString("winmsg.NotInternet."+"Message2"));
					}
				}
				catch
				{
					// Saved at once so the stored config does not keep credentials the server
					// rejected.
					AppConfig.Instance.SetLogin(curLogin, curPassword);
					AppConfig.Instance.Save();
					throw;
				}
			}

			// Update the Search Server
			SearchServer.SetConfigSearchServer( this.cbSrchServ.SelectedItem as SearchServer );

			// Reached when the credentials are unchanged or accepted, so the event and the save
			// run even when only the search server or language changed.
			AppEvents.FireAccountChanged();
			AppConfig.Instance.Save();

			// HandleNewLang saves a second time, and only when the language differs.
			HandleNewLang();
		}

		//------------------------------------
		public static bool ConfigureNewAccount(string login, string password)
		{
			bool isSomewhereElse;
			// Returns false without touching the config or showing any message.
			if (StringUtil.IsEmpty(login) || StringUtil.IsEmpty(password))
			{
				return false;
			}

			// On the failure paths below the method restores the previous login and returns
			// false. Save is reached only on success.
			string prevLogin = AppConfig.Instance.GetLogin();
			if (prevLogin == null) prevLogin = "";
			string prevPassword = PlatformSpecific.Instance.GetPassword();
			if (prevPassword == null) prevPassword = "";
			AppConfig.Instance.SetLogin(login, password);

			AccountStatusEnum status;
			long certificateExpirationDate = 0;
			// RPC failures are logged and treated as OtherError, which restores the old
			// credentials and shows the no-internet message.
			try
			{
				using(RpcClient client = new RpcClient()) {
					status = client.GetAccountStatus(out certificateExpirationDate, out isSomewhereElse);
				}
			}
			catch (Exception exc)
			{
				status = AccountStatusEnum.OtherError;
				AppLog.Log(exc);
			}

			try
			{
				if ( status == AccountStatusEnum.InvalidName
					|| status == AccountStatusEnum.PasswordIncorrect )
				{
					AppCommands.Instance.ShowAccountInvalidInfo();
					AppConfig.Instance.SetLogin(prevLogin, prevPassword);
					return false;
				}

				if ( status == AccountStatusEnum.OK )
				{
					// After this success notice, control falls out of the try to the second
					// message, the event and the save.
					MessageBox.Show(
						WinUtil.MainWindow.GetForm(),
						ConfigTabServer.r["winmsg.Account.Success.Message1"]+ " "+
						ConfigTabServer.r["winmsg.Account.Success.Message2"],
						new XResource("winmsg.Account.Success.")["Title"],
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
				}
				else if ( status == AccountStatusEnum.NotExists)
				{
					AppCommands.Instance.ShowAccountNotExistsInfo();
					AppConfig.Instance.SetLogin(prevLogin, prevPassword);
					return false;
				}
				else if (
					status == AccountStatusEnum.Disabled
					|| status == AccountStatusEnum.TrialExpired )
				{
					AppCommands.Instance.ShowAccountDisabledInfo();
					AppConfig.Instance.SetLogin(prevLogin, prevPassword);
					return false;
				}
				else if ( status == AccountStatusEnum.IpInUse )
				{
					using (InfoMultipleTestAccountForm f = new InfoMultipleTestAccountForm())
					{
						f.ShowDialog();
					}
					AppConfig.Instance.SetLogin(prevLogin, prevPassword);
					return false;
				}
				else if ( status == AccountStatusEnum.OtherError )
				{
					MessageBox.Show(
						WinUtil.MainWindow.GetForm(),
						ConfigTabServer.r["winmsg.NotInternet.Title"]+"\n\n"+
						ConfigTabServer.r["winmsg.NotInternet.Message1"] +" "+
						ConfigTabServer.r["winmsg.NotInternet.Message2"],
						new XResource("winmsg.")["AppName"] + " " +	Settings.AppVersion ,
						MessageBoxButtons.OK,
						MessageBoxIcon.Information);
					AppConfig.Instance.SetLogin(prevLogin, prevPassword);
					return false;
				}
			}
			catch (Exception exc)
			{
				// An exception from any of the dialogs is handled like a rejection.
				AppLog.Log(exc);
				AppConfig.Instance.SetLogin(prevLogin, prevPassword);
				return false;
			}

			// The message's "[name]" placeholder is replaced with the login that was just
			// accepted.
			XResource X= new XResource("winmsg.Account.");
			MessageBox.Show(
				WinUtil.MainWindow.GetForm(),
				X["Message"].Replace(
				"[name]", login),
				X.Title,
				MessageBoxButtons.OK,
				MessageBoxIcon.Information);
  
			AppEvents.FireAccountChanged();
			AppConfig.Instance.Save();

			return true;
		}

		//------------------------------------
		private void HandleNewLang()
		{
			Lang l = (Lang) cbLang.SelectedItem;
			// The comparison is exact, so a setting of "de-AT" with German selected still writes
			// "de", because "de" differs from "de-AT".
			if (l != null && l.code != Settings.Language)
			{
				AppConfig.Instance.SetLanguage(l.code);
				AppConfig.Instance.Save();
			}
		}

		//------------------------------------
		public override void CfgSelected()
		{
			// Focuses the first empty credential field.
			if ( StringUtil.IsEmpty(tbLogin.Text) ) {
				tbLogin.Focus();
			}
			else if ( StringUtil.IsEmpty(tbPassword.Text) ) {
				tbPassword.Focus();
			}

			// For the wrong-password target, both fields are selected and the login field takes
			// focus, overriding the choice above.
			if (this.target == ConfigTarget.AccountWrongPassword)
			{
				this.tbLogin.SelectAll();
				this.tbPassword.SelectAll();
				this.tbLogin.Focus();
			}
		}

		//------------------------------------------
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		//------------------------------
		private void InitializeComponent() {
			this.tbPassword = new System.Windows.Forms.TextBox();
			this.tbLogin = new System.Windows.Forms.TextBox();
			this.labLogin = new System.Windows.Forms.Label();
			this.labPassword = new System.Windows.Forms.Label();
			this.labAppName = new System.Windows.Forms.Label();
			this.labAccount = new System.Windows.Forms.Label();
			this.cbLang = new System.Windows.Forms.ComboBox();
			this.labLang = new System.Windows.Forms.Label();
			this.cbSrchServ = new System.Windows.Forms.ComboBox();
			this.labSearchServ = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// tbPassword
			// 
			this.tbPassword.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.tbPassword.Location = new System.Drawing.Point(124, 133);
			this.tbPassword.Name = "tbPassword";
			this.tbPassword.Size = new System.Drawing.Size(160, 20);
			this.tbPassword.TabIndex = 3;
			this.tbPassword.UseSystemPasswordChar = true;
			// 
			// tbLogin
			// 
			this.tbLogin.Location = new System.Drawing.Point(124, 101);
			this.tbLogin.Name = "tbLogin";
			this.tbLogin.Size = new System.Drawing.Size(160, 20);
			this.tbLogin.TabIndex = 2;
			// 
			// labLogin
			// 
			this.labLogin.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labLogin.Location = new System.Drawing.Point(36, 101);
			this.labLogin.Name = "labLogin";
			this.labLogin.Size = new System.Drawing.Size(108, 23);
			this.labLogin.TabIndex = 11;
			this.labLogin.Text = "labLogin";
			this.labLogin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labPassword
			// 
			this.labPassword.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labPassword.Location = new System.Drawing.Point(32, 133);
			this.labPassword.Name = "labPassword";
			this.labPassword.Size = new System.Drawing.Size(112, 23);
			this.labPassword.TabIndex = 10;
			this.labPassword.Text = "labPassword";
			this.labPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labAppName
			// 
			this.labAppName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labAppName.Location = new System.Drawing.Point(24, 73);
			this.labAppName.Name = "labAppName";
			this.labAppName.Size = new System.Drawing.Size(400, 23);
			this.labAppName.TabIndex = 24;
			this.labAppName.Text = "labAppName";
			// 
			// labAccount
			// 
			this.labAccount.Location = new System.Drawing.Point(24, 28);
			this.labAccount.Name = "labAccount";
			this.labAccount.Size = new System.Drawing.Size(64, 23);
			this.labAccount.TabIndex = 25;
			this.labAccount.Text = "labAccount";
			// 
			// cbLang
			// 
			this.cbLang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbLang.Location = new System.Drawing.Point(96, 24);
			this.cbLang.MaxDropDownItems = 10;
			this.cbLang.Name = "cbLang";
			this.cbLang.Size = new System.Drawing.Size(100, 21);
			this.cbLang.TabIndex = 1;
			this.cbLang.SelectedIndexChanged += new System.EventHandler(this.cbLang_SelectedIndexChanged);
			// 
			// labLang
			// 
			this.labLang.Location = new System.Drawing.Point(216, 28);
			this.labLang.Name = "labLang";
			this.labLang.Size = new System.Drawing.Size(236, 23);
			this.labLang.TabIndex = 27;
			this.labLang.Text = "config.lang.restart";
			this.labLang.Visible = false;
			// 
			// cbSrchServ
			// 
			this.cbSrchServ.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSrchServ.FormattingEnabled = true;
			this.cbSrchServ.Location = new System.Drawing.Point(27, 205);
			this.cbSrchServ.Name = "cbSrchServ";
			this.cbSrchServ.Size = new System.Drawing.Size(158, 21);
			this.cbSrchServ.TabIndex = 29;
			// 
			// labSearchServ
			// 
			this.labSearchServ.AutoSize = true;
			this.labSearchServ.Location = new System.Drawing.Point(24, 183);
			this.labSearchServ.Name = "labSearchServ";
			this.labSearchServ.Size = new System.Drawing.Size(78, 13);
			this.labSearchServ.TabIndex = 28;
			this.labSearchServ.Text = "Search Server";
			// 
			// ConfigTabServer
			// 
			this.Controls.Add(this.cbSrchServ);
			this.Controls.Add(this.labSearchServ);
			this.Controls.Add(this.labLang);
			this.Controls.Add(this.cbLang);
			this.Controls.Add(this.labAccount);
			this.Controls.Add(this.labAppName);
			this.Controls.Add(this.tbPassword);
			this.Controls.Add(this.tbLogin);
			this.Controls.Add(this.labLogin);
			this.Controls.Add(this.labPassword);
			this.Name = "ConfigTabServer";
			this.Size = new System.Drawing.Size(584, 328);
			this.Load += new System.EventHandler(this.ConfigTabServer_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


		//------------------------------------
		private void ConfigTabServer_Load(object sender, EventArgs e)
		{
			// Labels are re-laid out at load time because their translated text can vary in
			// length.
			using (Graphics g = this.CreateGraphics())
			{
				// place language label
				WinUtil.FixLayout(
					g,
					labAccount,4,
					cbLang,8,labLang);
				// place login on password label
				WinUtil.FixLayout(
					g, labPassword);
				WinUtil.FixLayout(
					g, labLogin);
				// The text boxes start 4 pixels right of whichever label ends further right;
				// labels ending at 130 and 144 give Left 148.
				int left = Math.Max(labPassword.Right,labLogin.Right)+4;
				tbPassword.Left = tbLogin.Left = left;
			}
		}

		//------------------------------------
		private void cbLang_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Compares by reference, which works because the combo holds the same Lang instances
			// that curLang points to.
			labLang.Visible = curLang != null && cbLang.SelectedItem != curLang;
		}


		//------------------------------------
		private class Lang
		{
			/// <summary>
			/// A lowercase language prefix, matched against and written to Settings.Language.
			/// </summary>
			public string code;
			private string name;

			public Lang(string code, string name) {
				this.code = code;
				this.name = name;
			}
			public override string ToString() {
				// The ComboBox shows this display name.
				return name;
			}
		}
	}
}
