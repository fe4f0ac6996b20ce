/*
 * A one-button notice whose checkbox state is stored as a boolean setting in AppConfig. Callers
 * can test IsIgnored before calling DoShow. DoShow shows the form modally, reads the checkbox
 * after it closes and, if it is ticked, saves the setting so IsIgnored returns true from then on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.wizard
{
	/// <summary>
	/// Tells that a thread could not be loaded for automatic download because it has no PAR files.
	/// Ticking the checkbox stops the message for good.
	/// </summary>
	public class InfoNoParForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("InfoNoParForm");
		/// <summary>
		/// Config key of the flag; GetBool gives false while it is unset.
		/// </summary>
		private const string ConfigIgnore = "InfoNoParForm.Ignore";

		private Label labelInfo;
		private CheckBox checkBoxIgnore;
		private Button buttonOK;
		#endregion

		#region constructor
		public InfoNoParForm()
		{
			InitializeComponent();
			this.Text = res.Title;
			this.labelInfo.Text = res.TranslateAppName(res["labelInfo"], false);
			WinUtil.Translate(res, checkBoxIgnore);
			this.buttonOK.Text = res.OK;
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region static
		public static bool IsIgnored()
		{
			return AppConfig.Instance.GetBool(ConfigIgnore, false);
		}

		/// <summary>
		/// Shows the message modally over the main window; runs on the main thread.
		/// </summary>
		public static void DoShow()
		{
			using (InfoNoParForm form = new InfoNoParForm())
			{
				// OK is both the accept and the cancel button, so Enter and Escape both close the
				// form. The checkbox is read after the dialog closes, whichever way it was closed.
				form.ShowDialog(WinUtil.MainWindow == null ? null : WinUtil.MainWindow.GetControl());
				if (form.checkBoxIgnore.Checked)
				{
					AppConfig.Instance.SetBool(ConfigIgnore, true);
					AppConfig.Instance.Save();
				}
			}
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.labelInfo = new Label();
			this.checkBoxIgnore = new CheckBox();
			this.buttonOK = new Button();
			this.SuspendLayout();
			// labelInfo
			this.labelInfo.Location = new Point(10, 10);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new Size(380, 90);
			// checkBoxIgnore
			this.checkBoxIgnore.AutoSize = true;
			this.checkBoxIgnore.Location = new Point(10, 114);
			this.checkBoxIgnore.Name = "checkBoxIgnore";
			// buttonOK
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(315, 110);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			// InfoNoParForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonOK;
			this.ClientSize = new Size(400, 143);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.checkBoxIgnore);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InfoNoParForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
