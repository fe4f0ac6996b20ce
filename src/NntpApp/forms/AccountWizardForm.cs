/*
 * Collects a news account name and password, stores them in the app configuration and asks the
 * server through RpcClient for the account's status. A rejected or unreachable account clears the
 * stored credentials again and keeps the dialog open with an error. The form keeps itself in a
 * static field, so CloseIfCurrentlyOpened can close it, along with any trial-account dialog it
 * opened, by running CloseInstance on the main thread. When a partner ID is set and no trial
 * account exists yet, the first activation opens the trial-account dialog automatically.
 */
namespace NntpApp.forms {
	using System;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;

	using NntpApp.nntp;
	using NntpApp.nntp.config;
	using NntpApp.nntp.server;
	using NntpApp.util;

	public class AccountWizardForm: Form {

		/// <summary>
		/// Set by the constructor, cleared in Dispose, and read by CloseInstance.
		/// </summary>
		private static AccountWizardForm instance;
		private static XResource resource = new XResource("wizard-account.txt");
		/// <summary>
		/// Created on the first close request and reused after that.
		/// </summary>
		private static ThreadStart closeInstanceStart;

		/// <summary>
		/// True while the link and first activation should open the in-app trial-account dialog
		/// rather than the external create-account page.
		/// </summary>
		private bool createAccount;
		/// <summary>
		/// Makes the automatic opening on activation happen at most once per form.
		/// </summary>
		private bool openCreateAccount;
		private ZalraDorTrialAccountForm createAccountForm;

		private Label lbIntro;
		private TextBox tbPassword;
		private TextBox tbAccountName;
		private Label lbPassword;
		private Label lbAccountName;
		private Button btOK;
		private Button btCancel;
		private LinkLabel linkCreateAccount;
		private Label lbWarn1;
		private Label lbWarn2;
		private LinkLabel linkProxy;
		private System.ComponentModel.Container components;

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
				// Once cleared, a later CloseInstance call finds no form and does nothing.
				instance = null;
			}
			base.Dispose(disposing);
		}

		public AccountWizardForm() {
			createAccount = false;
			openCreateAccount = false;
			createAccountForm = null;
			components = null;

			createAccount = false;
			if (StringUtil.IsNotEmpty(Settings.PartnerID) && !ZalraDorTrialAccountUtilWindows.CreatedAccount()) {
				createAccount = true;
			}

			InitializeComponent();
			
			Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
			Text = resource.TranslateAppName(resource.Title, false);

			WinUtil.Translate(resource,
				new Control[] {lbIntro, lbAccountName, lbPassword, linkCreateAccount, lbWarn1, lbWarn2, linkProxy, btOK}
			);
			btCancel.Text = resource.Cancel;

			WinUtil.InitColors(this);
			instance = this;
		}

		/// <summary>
		/// Waits until the main thread has run CloseInstance, so the form is closed when this
		/// returns.
		/// </summary>
		public static void CloseIfCurrentlyOpened() {
			if (closeInstanceStart == null) {
				closeInstanceStart = new ThreadStart(CloseInstance);
			}
			ThreadUtilWindows.RunInMainThreadWait(closeInstanceStart);
		}

		private void InitializeComponent() {
			lbIntro = new Label();
			tbPassword = new TextBox();
			tbAccountName = new TextBox();
			lbPassword = new Label();
			lbAccountName = new Label();
			btOK = new Button();
			btCancel = new Button();
			linkCreateAccount = new LinkLabel();
			lbWarn1 = new Label();
			lbWarn2 = new Label();
			linkProxy = new LinkLabel();
			SuspendLayout();
			lbIntro.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lbIntro.ImeMode = ImeMode.NoControl;
			lbIntro.Location = new Point(21, 3);
			lbIntro.Name = "lbIntro";
			lbIntro.Size = new Size(540, 51);
			lbIntro.TabIndex = 0;
			lbIntro.Text = "Please enter the account name and the password of your news account.";
			lbIntro.TextAlign = ContentAlignment.MiddleLeft;
			tbPassword.ImeMode = ImeMode.NoControl;
			tbPassword.Location = new Point(104, 103);
			tbPassword.Name = "tbPassword";
			tbPassword.Size = new Size(160, 20);
			tbPassword.TabIndex = 25;
			tbPassword.UseSystemPasswordChar = true;
			tbPassword.TextChanged += new EventHandler(tbPassword_TextChanged);
			tbAccountName.Location = new Point(104, 71);
			tbAccountName.Name = "tbAccountName";
			tbAccountName.Size = new Size(160, 20);
			tbAccountName.TabIndex = 24;
			tbAccountName.Text = "user";
			tbAccountName.TextChanged += new EventHandler(tbAccountName_TextChanged);
			lbPassword.ImeMode = ImeMode.NoControl;
			lbPassword.Location = new Point(20, 103);
			lbPassword.Name = "lbPassword";
			lbPassword.Size = new Size(84, 23);
			lbPassword.TabIndex = 27;
			lbPassword.Text = "Password:";
			lbPassword.TextAlign = ContentAlignment.MiddleLeft;
			lbAccountName.ImeMode = ImeMode.NoControl;
			lbAccountName.Location = new Point(20, 71);
			lbAccountName.Name = "lbAccountName";
			lbAccountName.Size = new Size(84, 23);
			lbAccountName.TabIndex = 26;
			lbAccountName.Text = "Account name:";
			lbAccountName.TextAlign = ContentAlignment.MiddleLeft;
			btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btOK.Enabled = false;
			btOK.FlatStyle = FlatStyle.System;
			btOK.ImeMode = ImeMode.NoControl;
			btOK.Location = new Point(406, 225);
			btOK.Name = "btOK";
			btOK.Size = new Size(75, 23);
			btOK.TabIndex = 31;
			btOK.Text = "&OK";
			btOK.Click += new EventHandler(btOK_Click);
			btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.FlatStyle = FlatStyle.System;
			btCancel.ImeMode = ImeMode.NoControl;
			btCancel.Location = new Point(486, 225);
			btCancel.Name = "btCancel";
			btCancel.Size = new Size(75, 23);
			btCancel.TabIndex = 32;
			btCancel.Text = "Cancel";
			btCancel.Click += new EventHandler(btCancel_Click);
			linkCreateAccount.ImeMode = ImeMode.NoControl;
			linkCreateAccount.LinkArea = new LinkArea(23, 17);
			linkCreateAccount.LinkColor = Color.DarkBlue;
			linkCreateAccount.Location = new Point(295, 71);
			linkCreateAccount.Name = "linkCreateAccount";
			linkCreateAccount.Size = new Size(260, 24);
			linkCreateAccount.TabIndex = 33;
			linkCreateAccount.TabStop = true;
			linkCreateAccount.Text = "Don't have an account? Create an account";
			linkCreateAccount.UseCompatibleTextRendering = true;
			linkCreateAccount.LinkClicked += new LinkLabelLinkClickedEventHandler(linkCreateAccount_LinkClicked);
			lbWarn1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lbWarn1.FlatStyle = FlatStyle.System;
			lbWarn1.ImeMode = ImeMode.NoControl;
			lbWarn1.Location = new Point(21, 152);
			lbWarn1.Name = "lbWarn1";
			lbWarn1.Size = new Size(540, 16);
			lbWarn1.TabIndex = 34;
			lbWarn1.Text = "Note:";
			lbWarn2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			lbWarn2.FlatStyle = FlatStyle.System;
			lbWarn2.ImeMode = ImeMode.NoControl;
			lbWarn2.Location = new Point(21, 172);
			lbWarn2.Name = "lbWarn2";
			lbWarn2.Size = new Size(540, 40);
			lbWarn2.TabIndex = 35;
			lbWarn2.Text = "The account data is checked with the server when you press OK.";
			linkProxy.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			linkProxy.LinkArea = new LinkArea(0, 25);
			linkProxy.LinkColor = Color.DarkBlue;
			linkProxy.Location = new Point(16, 230);
			linkProxy.Name = "linkProxy";
			linkProxy.Size = new Size(192, 21);
			linkProxy.TabIndex = 37;
			linkProxy.TabStop = true;
			linkProxy.Text = "Configure proxy settings...";
			linkProxy.LinkClicked += new LinkLabelLinkClickedEventHandler(linkProxy_LinkClicked);
			AcceptButton = btOK;
			AutoScaleBaseSize = new Size(5, 13);
			CancelButton = btCancel;
			ClientSize = new Size(574, 255);
			Controls.Add(linkProxy);
			Controls.Add(lbWarn2);
			Controls.Add(lbWarn1);
			Controls.Add(linkCreateAccount);
			Controls.Add(btCancel);
			Controls.Add(btOK);
			Controls.Add(tbPassword);
			Controls.Add(tbAccountName);
			Controls.Add(lbPassword);
			Controls.Add(lbAccountName);
			Controls.Add(lbIntro);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "AccountWizardForm";
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Account";
			Load += new EventHandler(AccountWizardForm_Load);
			Activated += new EventHandler(AccountWizardForm_Activated);
			ResumeLayout(false);
			PerformLayout();
		}

		private void btCancel_Click(object sender, EventArgs e) {
			Close();
		}

		private void linkCreateAccount_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			if (createAccount) {
				ShowCreateAccount();
			} else {
				WinUtil.OpenURL(Partner.Instance.GetCreateAccountExternalURL());
			}
		}

		private void tbAccountName_TextChanged(object sender, EventArgs e) {
			UpdateOKButton();
		}

		private void tbPassword_TextChanged(object sender, EventArgs e) {
			UpdateOKButton();
		}

		private void UpdateOKButton() {
			// OK stays disabled until both fields have text.
			btOK.Enabled = StringUtil.IsNotEmpty(tbAccountName.Text) && StringUtil.IsNotEmpty(tbPassword.Text);
		}

		private void btOK_Click(object sender, EventArgs e) {
			// Normalizes the login, for example " Bob " becomes "userbob", while "User7" becomes
			// "user7" and gets no second prefix.
			string login = tbAccountName.Text.Trim().ToLower();
			if (!login.StartsWith("user")) {
				login = "user" + login;
			}
			// Written back so SaveAccount reads the normalized login.
			tbAccountName.Text = login;
			WinUtil.SetBusy(this, true);
			try {
				SaveAccount();
				Close();
			} catch (Exception err) {
				// An error keeps the dialog open; ShowError skips empty messages.
				ShowError(err.Message);
			} finally {
				WinUtil.SetBusy(this, false);
			}
		}

		private void ShowError(string message) {
			if (StringUtil.IsEmpty(message)) {
				return;
			}
			MessageBox.Show(this, message, resource["ErrorTitle"], MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// The credentials are stored and saved before the status query, and cleared again if the
		/// query rejects them or fails.
		/// </summary>
		private void SaveAccount() {
			string login = tbAccountName.Text.Trim();
			string password = tbPassword.Text.Trim();
			AppConfig.Instance.SetLogin(login);
			PlatformSpecific.Instance.SetUser(password);
			AppConfig.Instance.Save();
			try {
				AccountStatusEnum status;
				try {
					long expires;
					bool flag;
					using (RpcClient client = new RpcClient()) {
						status = client.GetAccountStatus(out expires, out flag);
					}
				} catch (Exception ex) {
					status = AccountStatusEnum.OtherError;
					AppLog.Log(ex);
				}
				// These three statuses mean the credentials were refused: the info dialog is
				// shown, and the throw keeps the wizard open.
				if (status == AccountStatusEnum.PasswordIncorrect || status == AccountStatusEnum.NotExists || status == AccountStatusEnum.Disabled) {
					tbAccountName.Focus();
					using (InfoAccountInvalidForm form = new InfoAccountInvalidForm()) {
						form.ShowDialog();
					}
					throw new ConfigException();
				}
				if (status == AccountStatusEnum.OtherError) {
					throw new ConfigException(resource["ConnectError"] + "\n\n" + resource["TryAgain"]);
				}
			} catch (Exception err) {
				// Rolls back the stored login and password before passing the error on to
				// btOK_Click.
				AppConfig.Instance.SetLogin("");
				PlatformSpecific.Instance.SetUser("");
				AppConfig.Instance.Save();
				throw err;
			}
			// Reached only when the status was neither refused nor an error.
			AppEvents.FireAccountChanged();
			AppConfig.Instance.Save();
			NntpUtilWindows.SaveLoginInRegistry();
		}

		private void AccountWizardForm_Load(object sender, EventArgs e) {
			using (Graphics graphics = CreateGraphics()) {
				WinUtil.FixOKCancel(this, btOK, btCancel);
				WinUtil.FixButtons(graphics, new Button[] {btOK, btCancel});
			}
		}

		private void ShowCreateAccount() {
			createAccountForm = new ZalraDorTrialAccountForm();
			try {
				createAccountForm.ShowDialog();
			} finally {
				createAccountForm.Dispose();
				createAccountForm = null;
			}
			// Once a trial account exists, the create-account link opens the external page
			// instead.
			if (ZalraDorTrialAccountUtilWindows.CreatedAccount()) {
				createAccount = false;
			}
		}

		private void AccountWizardForm_Activated(object sender, EventArgs e) {
			// Activated fires whenever the form regains focus, so the flag limits the automatic
			// dialog to one opening; otherwise the caret goes to the end of the account name.
			if (createAccount && !openCreateAccount) {
				openCreateAccount = true;
				ShowCreateAccount();
			} else {
				tbAccountName.Focus();
				tbAccountName.Select(tbAccountName.Text.Length, 0);
			}
		}

		private void linkProxy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			using (AccountWizardProxyForm form = new AccountWizardProxyForm()) {
				form.ShowDialog(this);
			}
		}

		private static void CloseInstance() {
			if (instance != null && !instance.IsDisposed) {
				// The trial-account dialog is closed first, so its ShowDialog returns before this
				// form closes.
				if (instance.createAccountForm != null) {
					instance.createAccountForm.Close();
				}
				instance.Close();
			}
		}

	}
}
