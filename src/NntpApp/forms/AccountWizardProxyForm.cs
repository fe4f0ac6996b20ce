/*
 * Shows the proxy configuration control inside a fixed dialog: the constructor loads its values,
 * every activation calls CfgSelected, and only OK calls CfgSave, closing the dialog once the save
 * succeeds. Cancel and Escape close it without saving anything.
 */
namespace NntpApp.forms {
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	using NntpApp.nntp;
	using NntpApp.nntp.config;
	using NntpApp.util;

	/// <summary>
	/// Dialog that hosts the proxy configuration tab. Settings are saved only when OK is pressed.
	/// </summary>
	public class AccountWizardProxyForm: Form {

		private static XResource resource = new XResource("wizard-account-proxy.txt");

		private ZalraDor.nntp.config.ConfigTabProxy proxy;
		private Button btOK;
		private Button btCancel;
		private System.ComponentModel.Container components;

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		public AccountWizardProxyForm() {
			components = null;

			// Creates the proxy control, so it has to run before CfgLoad below; otherwise proxy
			// would still be null.
			InitializeComponent();

			Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
			// A load failure is logged so the dialog still opens with default values.
			try {
				proxy.CfgLoad();
			} catch (Exception ex) {
				AppLog.Log(ex);
			}

			btOK.Text = resource["ok"];
			btCancel.Text = resource["cancel"];
			Text = resource["title"];

			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Escape also ends up here, because btCancel is the form's CancelButton; nothing entered
		/// in the tab is written.
		/// </summary>
		private void btCancel_Click(object sender, EventArgs e) {
			Close();
		}

		/// <summary>
		/// Save failures keep the dialog open so the user can correct the input. Failures without a
		/// message are ignored silently.
		/// </summary>
		private void btOK_Click(object sender, EventArgs e) {
			try {
				proxy.CfgSave();
			} catch(Exception err) {
				if (StringUtil.IsEmpty(err.Message)) {
					return;
				}
				MessageBox.Show(this, err.Message);
				return;
			}
			Close();
		}
	
		private void AccountWizardProxyForm_Load(object sender, EventArgs e) {
			using (Graphics graphics = CreateGraphics()) {
				WinUtil.FixOKCancel(this, btOK, btCancel);
				WinUtil.FixButtons(graphics, new Button[] {btCancel, btOK});
			}
		}

		private void AccountWizardProxyForm_Activated(object sender, EventArgs e) {
			try {
				// Lets the tab refresh each time the dialog gets focus. Errors are only logged.
				proxy.CfgSelected();
			} catch (Exception err) {
				AppLog.Log(err);
			}
		}

		private void tabConfig_Load(object sender, EventArgs e) {
		}

		/// <summary>
		/// The tab sits at y = -8 with height 288, so its bottom edge at 280 ends just above the
		/// buttons at y = 282.
		/// </summary>
		private void InitializeComponent() {
			proxy = new ZalraDor.nntp.config.ConfigTabProxy();
			btOK = new Button();
			btCancel = new Button();
			SuspendLayout();
			proxy.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			proxy.Location = new Point(8, -8);
			proxy.Name = "tabConfig";
			proxy.Size = new Size(546, 288);
			proxy.TabIndex = 0;
			proxy.Load += new EventHandler(tabConfig_Load);
			btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btOK.FlatStyle = FlatStyle.System;
			btOK.ImeMode = ImeMode.NoControl;
			btOK.Location = new Point(394, 282);
			btOK.Name = "btOK";
			btOK.TabIndex = 1;
			btOK.Text = "&OK";
			btOK.Click += new EventHandler(btOK_Click);
			btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			btCancel.DialogResult = DialogResult.Cancel;
			btCancel.FlatStyle = FlatStyle.System;
			btCancel.ImeMode = ImeMode.NoControl;
			btCancel.Location = new Point(474, 282);
			btCancel.Name = "btCancel";
			btCancel.TabIndex = 2;
			btCancel.Text = "Cancel";
			btCancel.Click += new EventHandler(btCancel_Click);
			AcceptButton = btOK;
			AutoScaleBaseSize = new Size(5, 13);
			CancelButton = btCancel;
			ClientSize = new Size(562, 312);
			Controls.Add(btCancel);
			Controls.Add(btOK);
			Controls.Add(proxy);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "AccountWizardProxyForm";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Proxy";
			Load += new EventHandler(AccountWizardProxyForm_Load);
			Activated += new EventHandler(AccountWizardProxyForm_Activated);
			ResumeLayout(false);
		}

	}
}
