/*
 * Provides a settings tab for the account login and password, the UI language and the default
 * search server. CfgLoad fills the controls from stored settings and keeps a snapshot of the
 * credentials. CfgValidate checks the entered pair. CfgSave compares the entries against that
 * snapshot, and only on a change does it store the new pair and query the account status through
 * RpcClient, restoring the snapshot if the status is rejected. CfgSave then stores the search
 * server and language. ConfigureNewAccount runs the same status check outside the tab, reporting
 * through dialogs and a bool instead of exceptions.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using NntpApp.nntp.server;
using NntpApp.nntp.zalrador;
using NntpApp.util;

namespace NntpApp.nntp.config
{
	public class ConfigTabServer : ConfigTab
	{
		private static XResource resBundle = new XResource("nntpapp.nntp.config.ConfigTabServer");

		private ConfigTarget configTarget = ConfigTarget.UNKNOWN;
		/// <summary>
		/// Credentials as read by CfgLoad, with null turned into an empty string; CfgSave uses them
		/// to detect a change and to roll back on failure, so CfgLoad must run before CfgSave.
		/// </summary>
		private string oldLogin;
		private string oldPassword;

		private class LanguageItem
		{
			public string languageName;
			public string languageFull;

			public LanguageItem(string name, string fullName)
			{
				languageName = name;
				languageFull = fullName;
			}

			/// <summary>
			/// The combo box shows the full language name through this override.
			/// </summary>
			public override string ToString()
			{
				return languageFull;
			}
		}
		
		/// <summary>
		/// The entry that matched the current language at load time, or null if none matched; it
		/// drives the restart notice.
		/// </summary>
		private LanguageItem initialLang;

		private System.Windows.Forms.TextBox txtPass;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.Label lblEmail;
		private System.Windows.Forms.Label lblAccount;
		private System.Windows.Forms.Label lblLanguage;
		private System.Windows.Forms.ComboBox cmbLanguage;
		private System.Windows.Forms.Label lblRestart;
		private System.Windows.Forms.ComboBox cmbSearch;
		private System.Windows.Forms.Label lblSearch;
		private System.ComponentModel.IContainer components = null;

		public ConfigTabServer(): base()
		{
			InitializeComponent();

			lblAccount.Text = resBundle.TranslateAppName(resBundle["li6"], false);
			lblEmail.Text = resBundle["li7"];
			lblPassword.Text = resBundle["li8"];
			
			WinUtil.Translate(resBundle, lblLanguage, lblRestart, lblSearch);
			fillSearchServerCfg();
		}

		private void fillSearchServerCfg()
		{
			foreach (SearchServer server in SearchServer.List)
				cmbSearch.Items.Add(server);
		}

		private void initLanguages()
		{
			LanguageItem[] languages = new LanguageItem[] {
				new LanguageItem("bs", resBundle["li24"]),
				new LanguageItem("cs", resBundle["li1"]),
				new LanguageItem("de", resBundle["li3"]),
				new LanguageItem("en", resBundle["li5"]),
				new LanguageItem("es", resBundle["li9"]),
				new LanguageItem("fr", resBundle["li25"]),
				new LanguageItem("it", resBundle["li12"]),
				new LanguageItem("hr", resBundle["li2"]),
				new LanguageItem("hu", resBundle["li10"]),
				new LanguageItem("nl", resBundle["li20"])
			};
			// If the current language matches no entry, initialLang stays null and the combo box
			// has no selection.
			initialLang = null;

			foreach (LanguageItem lang in languages)
				cmbLanguage.Items.Add(lang);

			// Prefix match, so a stored value such as "de-AT" becomes "de-at", starts with "de"
			// and selects that entry.
			string currentLang = Settings.Language.ToLower();
			foreach (LanguageItem lang in languages)
				if (currentLang.StartsWith(lang.languageName.ToLower()))
				{
					cmbLanguage.SelectedItem = lang;
					initialLang = lang;
					break;
				}
		}


		/// <summary>
		/// Shows the given account data in the controls on the panel.
		/// </summary>
		public void ConfigAccount(string user, string password)
		{
			txtUser.Text = user;
			txtPass.Text = password;
		}

		public override void CfgLoad()
		{
			oldLogin = AppConfig.Instance.GetLogin();
			// Null is turned into "" so the string comparison in CfgSave against the trimmed text
			// boxes holds when nothing is stored.
			if (oldLogin == null)
				oldLogin = "";
			oldPassword = PlatformSpecific.Instance.GetPassword();
			if (oldPassword == null)
				oldPassword = "";
			txtUser.Text = oldLogin;
			txtPass.Text = oldPassword;

			initLanguages();			
			
			cmbSearch.SelectedItem = SearchServer.GetConfigSearchServer();
		}

		public override void CfgValidate()
		{
			string login = txtUser.Text.Trim();
			string password = txtPass.Text.Trim();

			// Leaving both fields empty passes and means no account; once either is filled, the
			// login must be present and start with a fixed prefix (case-insensitive), and the
			// password must be present.
			if (StringUtil.IsNotEmpty(login) || StringUtil.IsNotEmpty(password))
			{
				if (StringUtil.IsEmpty(login))
					throw new ConfigException(resBundle["li9"], txtUser);

				else if (!login.ToLower().StartsWith("brinedex@"))
					throw new ConfigException(resBundle["li10"], txtUser);

				else if (StringUtil.IsEmpty(password))
					throw new ConfigException(resBundle["li12"], txtPass);
			}
		}

		public override void CfgSave()
		{
			string login = txtUser.Text.Trim();
			string password = txtPass.Text.Trim();
			
			// Unchanged credentials skip the status query entirely and go straight to saving the
			// search server and language.
			if (oldLogin != login || oldPassword != password)
			{
				// The new pair is stored before the query, which is why the catch below must write
				// the old pair back on rejection.
				AppConfig.Instance.SetLogin(login);
				PlatformSpecific.Instance.SetUser(password);

				AccountStatusEnum errcode;
				long userId = 0;
				
				// Empty credentials skip the network call and are treated as NO_LOGIN, which falls
				// to the default case and is accepted.
				if (StringUtil.IsNotEmpty(login) && StringUtil.IsNotEmpty(password))
				{
					WinUtil.SetBusy(this, true);
					try
					{
						using (RpcClient client = new RpcClient())
						{
							bool dummy;
							errcode = client.GetAccountStatus(out userId, out dummy);
						}
					}
                    catch (Exception ex)
                    {
                        // Any failure in the query becomes FAULT, which the switch then turns into
                        // a ConfigException with the li13 and li14 texts.
                        errcode = AccountStatusEnum.FAULT;
						AppLog.Log(ex);
					}
					finally
					{
						WinUtil.SetBusy(this, false);
					}
				}
				else
					errcode = AccountStatusEnum.NO_LOGIN;

				try
				{
					switch (errcode)
					{
						// Each rejecting case shows its own info dialog, or none for FAULT, and
						// then throws, so the catch below restores and saves the old credentials
						// before rethrowing.
						case AccountStatusEnum.INVALID_LOGIN:
						case AccountStatusEnum.INVALID_LOGIN_FORMAT:
							txtUser.Focus();
							AppCommands.Instance.ShowAccountInvalidInfo();
							throw new ConfigException();

						case AccountStatusEnum.ACCOUNT_NOT_EXISTS:
							AppCommands.Instance.ShowAccountNotExistsInfo();
							throw new ConfigException();

						case AccountStatusEnum.NO_ACTIVE_PAYMENT:
						case AccountStatusEnum.NO_NEWSGROUP_ACCESS:
							AppCommands.Instance.ShowAccountDisabledInfo();
							throw new ConfigException();

						case AccountStatusEnum.FAULT:
							throw new ConfigException(resBundle.GetString("li13") + "\r\n\r\n" + 
								resBundle.GetString("li14"));

						default:
							break;
					}
				}
				catch
				{
					AppConfig.Instance.SetLogin(oldLogin);
					PlatformSpecific.Instance.SetUser(oldPassword);
					AppConfig.Instance.Save();
					throw;
				}
				// The account-changed event is raised only once the new credentials are accepted.
				AppEvents.FireAccountChanged();
			}

			SearchServer.SetConfigSearchServer((SearchServer)cmbSearch.SelectedItem);
			AppConfig.Instance.Save();
			saveLanguage();
		}

		public static bool ConfigureNewAccount(string login, string password)
		{
			// Empty input returns false before anything is stored.
			if (StringUtil.IsEmpty(login) || StringUtil.IsEmpty(password))
				return false;

			AppConfig.Instance.SetLogin(login);
			PlatformSpecific.Instance.SetUser(password);

			AccountStatusEnum errcode;
			long userId = 0;

			try
			{
				using (RpcClient client = new RpcClient())
				{
					bool dummy;
					errcode = client.GetAccountStatus(out userId, out dummy);
				}
			}
            catch (Exception ex)
            {
                errcode = AccountStatusEnum.FAULT;
				AppLog.Log(ex);
			}

			// Exceptions raised while showing the dialogs are logged and reported as failure.
			try
			{
				switch (errcode)
				{
					case AccountStatusEnum.INVALID_LOGIN:
					case AccountStatusEnum.INVALID_LOGIN_FORMAT:
						AppCommands.Instance.ShowAccountInvalidInfo();
						return false;

					case AccountStatusEnum.ACCOUNT_NOT_EXISTS:
						AppCommands.Instance.ShowAccountNotExistsInfo();
						return false;

					case AccountStatusEnum.NO_ACTIVE_PAYMENT:
					case AccountStatusEnum.NO_NEWSGROUP_ACCESS:
						AppCommands.Instance.ShowAccountDisabledInfo();
						return false;

					case AccountStatusEnum.FAULT:
						MessageBox.Show(WinUtil.MainWindow.GetForm(), 
							resBundle["li15"] + "\r\n\r\n" + resBundle["li16"],
							new XResource("com.tordetor.gui.util")["gui5"],
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						return false;

					default:
						break;
				}
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
				return false;
			}

			// The confirmation message puts the login in place of "{0}".
			XResource res = new XResource("nntpapp.nntp.config.ConfigTabServer");
			MessageBox.Show(WinUtil.MainWindow.GetForm(), 
				res["li37"].Replace("{0}", login), 
				res.Title,
				MessageBoxButtons.OK, MessageBoxIcon.Information);

			// Reached only when the status falls to the default case; settings are saved after the
			// event is raised.
			AppEvents.FireAccountChanged();
			AppConfig.Instance.Save();
			return true;
		}

		private void saveLanguage()
		{
			LanguageItem selected = (LanguageItem)cmbLanguage.SelectedItem;
			// The check compares the short code with the full stored value, so with "de-AT" stored
			// and "de" selected the code "de" is written and saved again.
			if (selected != null && selected.languageName != Settings.Language)
			{
				AppConfig.Instance.SetLanguage(selected.languageName);
				AppConfig.Instance.Save();
			}
		}

		public void SetConfigTarget(ConfigTarget target)
		{
			configTarget = target;
		}

		public override void CfgSelected()
		{
			// Focus goes to the first empty field; the ACCOUNT target below overrides this by
			// selecting both texts and focusing the login box.
			if (StringUtil.IsEmpty(txtUser.Text))
				txtUser.Focus();
			else if (StringUtil.IsEmpty(txtPass.Text))
				txtPass.Focus();
			if (configTarget == ConfigTarget.ACCOUNT)
			{
				txtUser.SelectAll();
				txtPass.SelectAll();
				txtUser.Focus();
			}
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtPass = new System.Windows.Forms.TextBox();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.lblEmail = new System.Windows.Forms.Label();
			this.lblAccount = new System.Windows.Forms.Label();
			this.lblLanguage = new System.Windows.Forms.Label();
			this.cmbLanguage = new System.Windows.Forms.ComboBox();
			this.lblRestart = new System.Windows.Forms.Label();
			this.cmbSearch = new System.Windows.Forms.ComboBox();
			this.lblSearch = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// txtPass
			// 
			this.txtPass.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.txtPass.Location = new System.Drawing.Point(124, 133);
			this.txtPass.Name = "txtPass";
			this.txtPass.Size = new System.Drawing.Size(160, 20);
			this.txtPass.TabIndex = 3;
			this.txtPass.UseSystemPasswordChar = true;
			// 
			// txtUser
			// 
			this.txtUser.Location = new System.Drawing.Point(124, 101);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(160, 20);
			this.txtUser.TabIndex = 2;
			// 
			// lblPassword
			// 
			this.lblPassword.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblPassword.Location = new System.Drawing.Point(36, 133);
			this.lblPassword.Name = "guLabel";
			this.lblPassword.Size = new System.Drawing.Size(108, 23);
			this.lblPassword.TabIndex = 11;
			this.lblPassword.Text = "Your Password";
			this.lblPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblEmail
			// 
			this.lblEmail.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblEmail.Location = new System.Drawing.Point(32, 101);
			this.lblEmail.Name = "guLabel10";
			this.lblEmail.Size = new System.Drawing.Size(112, 23);
			this.lblEmail.TabIndex = 10;
			this.lblEmail.Text = "Your Email";
			this.lblEmail.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblAccount
			// 
			this.lblAccount.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblAccount.Location = new System.Drawing.Point(24, 73);
			this.lblAccount.Name = "guRuler";
			this.lblAccount.Size = new System.Drawing.Size(400, 23);
			this.lblAccount.TabIndex = 24;
			this.lblAccount.Text = "AppAint Account";
			// 
			// lblLanguage
			// 
			this.lblLanguage.Location = new System.Drawing.Point(24, 28);
			this.lblLanguage.Name = "W9ZeCZCvJ";
			this.lblLanguage.Size = new System.Drawing.Size(64, 23);
			this.lblLanguage.TabIndex = 25;
			this.lblLanguage.Text = "Language";
			// 
			// cmbLanguage
			// 
			this.cmbLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbLanguage.Location = new System.Drawing.Point(96, 24);
			this.cmbLanguage.MaxDropDownItems = 10;
			this.cmbLanguage.Name = "cmbLanguage";
			this.cmbLanguage.Size = new System.Drawing.Size(100, 21);
			this.cmbLanguage.TabIndex = 1;
			this.cmbLanguage.SelectedIndexChanged += new System.EventHandler(this.cmbLanguage_SelectedIndexChanged);
			// 
			// lblRestart
			// 
			this.lblRestart.Location = new System.Drawing.Point(216, 28);
			this.lblRestart.Name = "g56idP2J2";
			this.lblRestart.Size = new System.Drawing.Size(236, 23);
			this.lblRestart.TabIndex = 27;
			this.lblRestart.Text = "You will be logged out after the change";
			this.lblRestart.Visible = false;
			// 
			// cmbSearch
			// 
			this.cmbSearch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSearch.FormattingEnabled = true;
			this.cmbSearch.Location = new System.Drawing.Point(27, 205);
			this.cmbSearch.Name = "cmbSearch";
			this.cmbSearch.Size = new System.Drawing.Size(158, 21);
			this.cmbSearch.TabIndex = 29;
			// 
			// lblSearch
			// 
			this.lblSearch.AutoSize = true;
			this.lblSearch.Location = new System.Drawing.Point(24, 183);
			this.lblSearch.Name = "gw";
			this.lblSearch.Size = new System.Drawing.Size(78, 13);
			this.lblSearch.TabIndex = 28;
			this.lblSearch.Text = "DEFAULT SEARCH";
			// 
			// ConfigTabServer
			// 
			this.Controls.Add(this.cmbSearch);
			this.Controls.Add(this.lblSearch);
			this.Controls.Add(this.lblRestart);
			this.Controls.Add(this.cmbLanguage);
			this.Controls.Add(this.lblLanguage);
			this.Controls.Add(this.lblAccount);
			this.Controls.Add(this.txtPass);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.lblEmail);
			this.Name = "ConfigTabServer";
			this.Size = new System.Drawing.Size(584, 328);
			this.Load += new System.EventHandler(this.ConfigTabServer_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void ConfigTabServer_Load(object sender, EventArgs e)
		{
			using (Graphics g = CreateGraphics())
			{
				// The label widths are adjusted for the rendered text before the text boxes are
				// aligned to them.
				WinUtil.FixLayout(g, lblLanguage, 4, cmbLanguage, 8, lblRestart);

				WinUtil.FixLayout(g, lblEmail);
				WinUtil.FixLayout(g, lblPassword);

				TextBox[] textBoxes = new TextBox[] {
					txtPass, txtUser
				};
				// The text boxes start 4 pixels right of the wider label. With the designer sizes,
				// both labels end at 144, giving 148, unless FixLayout resized them.
				int left = Math.Max(lblEmail.Right, lblPassword.Right) + 4;
				foreach (TextBox textBox in textBoxes)
					textBox.Left = left;
			}
		}

		private void cmbLanguage_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The notice shows only when a language was matched at load time and a different one
			// is now selected.
			lblRestart.Visible = initialLang != null && cmbLanguage.SelectedItem != initialLang;
		}
	}
}
