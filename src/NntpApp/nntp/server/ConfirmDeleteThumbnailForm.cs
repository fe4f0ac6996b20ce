/*
 * Asks the user to confirm clearing a landing page count and returns whether they agreed, through
 * the static Confirm entry point. Confirm skips the dialog and answers yes when the stored config
 * flag is set or the program runs as admin. Otherwise it shows the modal form and maps its
 * DialogResult to a bool. The constructor sets a No default and swaps in translated texts. The Ok
 * and Cancel handlers set Yes or No and close, and the Closing handler stores the never-ask flag
 * only on a ticked, accepted close.
 */
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.util;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NntpApp.nntp.server {
	public class ConfirmDeleteThumbnailForm : Form {

		/// <summary>
		/// Supplies the translated title, Cancel text and control texts that the constructor
		/// applies.
		/// </summary>
		private static XResource Resource = new XResource("nntp.server.ConfirmDeleteThumbnailForm");

		private System.Windows.Forms.Label m_landingLabel;
		private System.Windows.Forms.Label m_clicksLabel;
		private System.Windows.Forms.Button m_okButton;
		private System.Windows.Forms.Button m_cancelButton;
		private System.Windows.Forms.CheckBox m_dontAskCheckBox;
		private System.ComponentModel.Container components = null;

		static ConfirmDeleteThumbnailForm() {
		}

		public static bool Confirm(Control parent) {
			// A stored true means the user ticked "Never ask again", so the answer is yes without
			// showing the dialog.
			if (AppConfig.Instance.GetBool(AppConfig.CONFIRM_DELETE_THUMBNAIL, false)) {
				return true;
			}
			// Admins are never asked.
			if (Program.IsAdmin) {
				return true;
			}
			DialogResult rc;
			// The using block disposes the dialog once ShowDialog returns, after its result has
			// been read into rc.
			using (ConfirmDeleteThumbnailForm dialog = new ConfirmDeleteThumbnailForm()) {
				rc = dialog.ShowDialog(parent);
			}
			// Only the Ok button sets Yes; Cancel, Escape and the default all give No, so anything
			// else counts as a refusal.
			return (rc == DialogResult.Yes);
		}

		public ConfirmDeleteThumbnailForm() {
			InitializeComponent();
			// Default result is No, so a close that sets no result reads as a refusal.
			DialogResult = System.Windows.Forms.DialogResult.No;
			this.Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
			this.Text = Resource.Title;
			// Replaces the designer's English texts of these four controls with translated ones;
			// the Cancel button is set separately below.
			WinUtil.Translate(Resource, new Control [] {
				m_landingLabel,
				m_clicksLabel,
				m_dontAskCheckBox,
				m_okButton,
			});
			m_cancelButton.Text = Resource.Cancel;
			WinUtil.InitColors(this);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.m_landingLabel = new System.Windows.Forms.Label();
			this.m_clicksLabel = new System.Windows.Forms.Label();
			this.m_okButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_dontAskCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// m_landingLabel
			// 
			this.m_landingLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_landingLabel.Location = new System.Drawing.Point(16, 16);
			this.m_landingLabel.Name = "m_landingLabel";
			this.m_landingLabel.Size = new System.Drawing.Size(352, 40);
			this.m_landingLabel.TabIndex = 0;
			this.m_landingLabel.Text = @"Are you sure you want to clear the landing page count?";
			// 
			// m_clicksLabel
			// 
			this.m_clicksLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_clicksLabel.Location = new System.Drawing.Point(16, 56);
			this.m_clicksLabel.Name = "m_clicksLabel";
			this.m_clicksLabel.Size = new System.Drawing.Size(352, 48);
			this.m_clicksLabel.TabIndex = 1;
			this.m_clicksLabel.Text = @"This will clear the count of people who landed on the page without clicking the down-load button.";
			// 
			// m_okButton
			// 
			this.m_okButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.m_okButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_okButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_okButton.Location = new System.Drawing.Point(228, 140);
			this.m_okButton.Name = "m_okButton";
			this.m_okButton.TabIndex = 2;
			this.m_okButton.Text = "Ok";
			this.m_okButton.Click += new System.EventHandler(this.OnOkClick);
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_cancelButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_cancelButton.Location = new System.Drawing.Point(308, 140);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.Size = new System.Drawing.Size(72, 23);
			this.m_cancelButton.TabIndex = 3;
			this.m_cancelButton.Text = "Cancel";
			this.m_cancelButton.Click += new System.EventHandler(this.OnCancelClick);
			// 
			// m_dontAskCheckBox
			// 
			this.m_dontAskCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_dontAskCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.m_dontAskCheckBox.Location = new System.Drawing.Point(16, 104);
			this.m_dontAskCheckBox.Name = "m_dontAskCheckBox";
			this.m_dontAskCheckBox.Size = new System.Drawing.Size(352, 24);
			this.m_dontAskCheckBox.TabIndex = 4;
			this.m_dontAskCheckBox.Text = @"Never ask again";
			// 
			// ConfirmDeleteThumbnailForm
			// 
			this.AcceptButton = this.m_okButton;
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(392, 174);
			this.ControlBox = false;
			this.Controls.Add(this.m_dontAskCheckBox);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_okButton);
			this.Controls.Add(this.m_clicksLabel);
			this.Controls.Add(this.m_landingLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfirmDeleteThumbnailForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Clear Landing Page Counts";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.OnClosing);
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
		}

		private void OnCancelClick(object sender, EventArgs ea) {
			DialogResult = System.Windows.Forms.DialogResult.No;
			Close();
		}

		private void OnOkClick(object sender, EventArgs ea) {
			DialogResult = System.Windows.Forms.DialogResult.Yes;
			Close();
		}

		/// <summary>
		/// The setting is saved only when the box is ticked and the user presses Ok, so later
		/// calls skip the dialog and return true.
		/// </summary>
		private void OnClosing(object sender, CancelEventArgs ea) {
			if (m_dontAskCheckBox.Checked && DialogResult == System.Windows.Forms.DialogResult.Yes) {
				AppConfig.Instance.SetBool(AppConfig.CONFIRM_DELETE_THUMBNAIL, true);
			}
		}

		private void OnLoad(object sender, EventArgs ea) {
			// Runs at load, when the form has a window handle for CreateGraphics; the Graphics is
			// passed to FixButtons and freed by the using block.
			using (Graphics g = CreateGraphics()) {
				WinUtil.FixOKCancel(this, m_okButton, m_cancelButton);
				WinUtil.FixButtons(g, new Button [] {
					m_okButton,
					m_cancelButton,
				});
			}
		}
	}
}
