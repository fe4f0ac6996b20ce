/*
 * A modal dialog prefilled with the current download name. The caller reads Name once the dialog
 * returns. The OK handler refuses a name that is blank after trimming by leaving DialogResult at
 * None, so the form stays open. Cancel closes the form through its preset DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.wizard
{
	/// <summary>
	/// Asks for the name a download is saved under. After OK, Name holds the entered name.
	/// </summary>
	public class ChangeDownloadNameForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("ChangeDownloadNameForm");

		private Label labelName;
		private TextBox textBoxName;
		private Button buttonOK;
		private Button buttonCancel;
		#endregion

		#region constructor
		public ChangeDownloadNameForm(string name)
		{
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, labelName);
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			this.textBoxName.Text = name;
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region properties
		/// <summary>
		/// The entered download name (the form's own control name stays base.Name).
		/// </summary>
		public new string Name
		{
			// Trimmed, so a name made only of spaces counts as empty in the OK check.
			get { return textBoxName.Text.Trim(); }
		}
		#endregion

		#region events
		private void buttonOK_Click(object sender, EventArgs e)
		{
			// An empty name is not taken: the dialog stays open.
			DialogResult = Name.Length == 0 ? DialogResult.None : DialogResult.OK;
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.labelName = new Label();
			this.textBoxName = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// labelName
			this.labelName.AutoSize = true;
			this.labelName.Location = new Point(12, 12);
			this.labelName.Name = "labelName";
			// textBoxName
			this.textBoxName.Location = new Point(12, 34);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new Size(376, 20);
			this.textBoxName.TabIndex = 0;
			// buttonOK
			this.buttonOK.Location = new Point(232, 68);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(313, 68);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			// ChangeDownloadNameForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(400, 103);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			base.Name = "ChangeDownloadNameForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
