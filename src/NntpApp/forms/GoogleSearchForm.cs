/*
 * A form prefilled with the keywords passed in. Search trims the text, ignores an empty result,
 * hands the rest to AppCommandsWindows.Instance.SearchGoogle and closes the form; Cancel only
 * closes it. The text box is anchored left and right, so it widens with the form. Enter and Escape
 * reach Search and Cancel through AcceptButton and CancelButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// Shows the keywords taken from an article's subject for editing and searches the web for
	/// them in the browser (AppCommandsWindows.SearchGoogle).
	/// </summary>
	public class GoogleSearchForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("GoogleSearchForm");

		private Label labelInfo;
		private TextBox textBoxKeywords;
		private Button buttonSearch;
		private Button buttonCancel;
		#endregion

		#region constructor
		public GoogleSearchForm(string keywords)
		{
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, labelInfo, buttonSearch);
			this.buttonCancel.Text = res.Cancel;
			this.textBoxKeywords.Text = keywords;
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region events
		private void buttonSearch_Click(object sender, EventArgs e)
		{
			string keywords = textBoxKeywords.Text.Trim();
			// Blank or whitespace-only text leaves the form open and searches nothing.
			if (keywords.Length == 0)
				return;
			AppCommandsWindows.Instance.SearchGoogle(keywords);
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.labelInfo = new Label();
			this.textBoxKeywords = new TextBox();
			this.buttonSearch = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// labelInfo
			this.labelInfo.AutoSize = true;
			this.labelInfo.Location = new Point(12, 12);
			this.labelInfo.Name = "labelInfo";
			// textBoxKeywords
			this.textBoxKeywords.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxKeywords.Location = new Point(12, 34);
			this.textBoxKeywords.Name = "textBoxKeywords";
			this.textBoxKeywords.Size = new Size(426, 20);
			this.textBoxKeywords.TabIndex = 0;
			// buttonSearch
			this.buttonSearch.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonSearch.Location = new Point(282, 68);
			this.buttonSearch.Name = "buttonSearch";
			this.buttonSearch.Size = new Size(75, 23);
			this.buttonSearch.TabIndex = 1;
			this.buttonSearch.Click += new EventHandler(this.buttonSearch_Click);
			// buttonCancel
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.Location = new Point(363, 68);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// GoogleSearchForm
			this.AcceptButton = this.buttonSearch;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(450, 103);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.textBoxKeywords);
			this.Controls.Add(this.buttonSearch);
			this.Controls.Add(this.buttonCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new Size(300, 130);
			this.Name = "GoogleSearchForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
