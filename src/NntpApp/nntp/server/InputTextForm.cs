/*
 * A dialog with a label and a prefilled text box. OK, or Enter, passes the box's text to the
 * caller's action and closes only when the action accepts it. Cancel, or Escape, closes without
 * calling the action.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// Asks for one line of text (a thread title, a token) and hands it to an action. The dialog
	/// closes when the action accepts the text; an action that returns false keeps it open.
	/// </summary>
	public class InputTextForm : Form
	{
		public delegate bool DoActionDelegate(string text);

		#region variables
		private static readonly XResource res = new XResource("InputTextForm");

		private readonly DoActionDelegate action;

		private Label label;
		private TextBox textBox;
		private Button buttonOK;
		private Button buttonCancel;
		#endregion

		#region constructor
		public InputTextForm(string title, string labelText, string text, DoActionDelegate action)
		{
			this.action = action;
			InitializeComponent();
			this.Text = title;
			this.label.Text = labelText;
			this.textBox.Text = text;
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region events
		private void buttonOK_Click(object sender, EventArgs e)
		{
			// A null action accepts any text. A false result leaves the dialog open with the typed
			// text, so the user can correct it and press OK again.
			if (action == null || action(textBox.Text))
			{
				Close();
			}
		}

		/// <summary>
		/// Cancel closes the dialog and never calls the action, so the text is dropped.
		/// </summary>
		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.label = new Label();
			this.textBox = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// label
			this.label.AutoSize = true;
			this.label.Location = new Point(12, 12);
			this.label.Name = "label";
			// textBox
			this.textBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBox.Location = new Point(12, 34);
			this.textBox.Name = "textBox";
			this.textBox.Size = new Size(376, 20);
			this.textBox.TabIndex = 0;
			// buttonOK
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Location = new Point(232, 68);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(313, 68);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// InputTextForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(400, 103);
			this.Controls.Add(this.label);
			this.Controls.Add(this.textBox);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InputTextForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
