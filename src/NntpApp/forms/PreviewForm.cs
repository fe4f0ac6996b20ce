/*
 * A fixed dialog whose caller pushes progress in through SetProgress; the constructor starts it at
 * 0%. The Cancel button, Escape and the close box all end in Close, which raises Closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// Shows how far the preview of a thread has been loaded. Closing the form cancels the preview
	/// (the downloader listens to Closed).
	/// </summary>
	public class PreviewForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("PreviewForm");

		private Label labelTitle;
		private ProgressBar progressBar;
		private Label labelPercent;
		private Button buttonCancel;
		#endregion

		#region constructor
		public PreviewForm(string title)
		{
			InitializeComponent();
			this.Text = res.Title;
			this.labelTitle.Text = title;
			this.buttonCancel.Text = res.Cancel;
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
			SetProgress(0);
		}
		#endregion

		#region methods
		/// <summary>
		/// Percent from 0 to 100; values outside are clamped.
		/// </summary>
		public void SetProgress(int percent)
		{
			// Clamping keeps the value inside the bar's 0 to 100 range, because ProgressBar.Value
			// throws outside Minimum..Maximum. For example, 130 shows 100% and -5 shows 0%.
			percent = Math.Max(0, Math.Min(100, percent));
			progressBar.Value = percent;
			labelPercent.Text = percent + "%";
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.labelTitle = new Label();
			this.progressBar = new ProgressBar();
			this.labelPercent = new Label();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// labelTitle
			this.labelTitle.AutoEllipsis = true;
			this.labelTitle.Location = new Point(12, 12);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new Size(376, 20);
			// progressBar
			this.progressBar.Location = new Point(12, 38);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(331, 20);
			this.progressBar.Minimum = 0;
			this.progressBar.Maximum = 100;
			// labelPercent
			this.labelPercent.Location = new Point(349, 40);
			this.labelPercent.Name = "labelPercent";
			this.labelPercent.Size = new Size(39, 18);
			this.labelPercent.TextAlign = ContentAlignment.MiddleRight;
			// buttonCancel
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(313, 70);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// PreviewForm
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(400, 105);
			this.Controls.Add(this.labelTitle);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelPercent);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PreviewForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
