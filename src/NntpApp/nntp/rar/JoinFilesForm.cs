/*
 * Dialog that joins a split file's parts into one output file named by the user. The constructor
 * fills in a proposed name and closes at once if any part is missing. OK hands all parts and the
 * chosen path to a JoinFilesThread. Its Finished callback runs on the main thread to clear the
 * thread reference, restore the form, and either close it or report the error. Closing the form
 * disposes it, which cancels a join still running.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.nntp.rar
{
	/// <summary>
	/// Summary description for JoinFilesForm.
	/// </summary>
	public class JoinFilesForm : Form
	{
    private static XResource res = new XResource("NntpApp.nntp.rar.JoinFilesForm");

		private string filename;
		private JoinFilesThread joinFilesThread;
    private string filenameDestination;

		//
		// Form Fields
		//
		private Button buttonOK;
		private Button buttonCancel;
		private Label label1;
    private TextBox textBoxBasename;
		private Button buttonSetName;
		private SaveFileDialog saveFileDialog;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		public JoinFilesForm(string filename)
		{
			components = null;
			joinFilesThread = null;

			this.filename = filename;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

      textBoxBasename.Text = JoinFileUtil.GetBaseName(filename, true);

			List<string> notFound = JoinFileUtil.GetMissingFileNames(filename);
			if (notFound.Count > 0)
			{
				// Lists at most the first 10 missing part names, then closes and returns before
				// the form is translated or shown.
				notFound = ListUtil.First(10, notFound);
				MessageBox.Show(ZalraDor.forms.ZalraDorForm.Instance, res["JoinFiles_NotFound"].Replace("{%FILENAMES}", ListUtil.Join(notFound, "\r\n")), res["MsgBoxTitle_Error"], MessageBoxButtons.OK, MessageBoxIcon.Information);
				Close();
				return;
			}			

			Text = res.Title;
			WinUtil.Translate(res, new Control[] { label1 });
			buttonOK.Text = res.OK;
			buttonCancel.Text = res.Cancel;
      buttonSetName.Text = res["JoinFiles_SetName"];

			WinUtil.InitColors(this);

			Show();
		}		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Cancelling here stops a join that is still running when the form closes before
				// it finishes.
				if (joinFilesThread != null)
				{
					joinFilesThread.Cancel();
					joinFilesThread = null;
				}
				if (components != null) 
				{
					components.Dispose();
				}
		
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(JoinFilesForm));
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.textBoxBasename = new TextBox();
			this.label1 = new Label();
			this.buttonSetName = new Button();
			this.saveFileDialog = new SaveFileDialog();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.buttonOK.FlatStyle = FlatStyle.System;
			this.buttonOK.ImeMode = ImeMode.NoControl;
			this.buttonOK.Location = new Point(420, 84);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(76, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new EventHandler(this.OnClickOK);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.FlatStyle = FlatStyle.System;
			this.buttonCancel.ImeMode = ImeMode.NoControl;
			this.buttonCancel.Location = new Point(500, 84);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new EventHandler(this.OnClickCancel);
			// 
			// textBoxBasename
			// 
			this.textBoxBasename.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
			this.textBoxBasename.Location = new Point(12, 44);
			this.textBoxBasename.Name = "textBoxBasename";
			this.textBoxBasename.Size = new Size(480, 20);
			this.textBoxBasename.TabIndex = 2;
			this.textBoxBasename.Text = "";
			// 
			// label1
			// 
			this.label1.ImeMode = ImeMode.NoControl;
			this.label1.Location = new Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Size = new Size(400, 24);
			this.label1.TabIndex = 3;
			this.label1.Text = "Output filename:";
			this.label1.TextAlign = ContentAlignment.BottomLeft;
			// 
			// buttonSetName
			// 
			this.buttonSetName.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
			this.buttonSetName.FlatStyle = FlatStyle.System;
			this.buttonSetName.ImeMode = ImeMode.NoControl;
			this.buttonSetName.Location = new Point(500, 44);
			this.buttonSetName.Name = "buttonSetName";
			this.buttonSetName.TabIndex = 4;
			this.buttonSetName.Text = "Set name...";
			this.buttonSetName.Click += new EventHandler(this.OnClickSetName);
			// 
			// JoinFilesForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(580, 114);
			this.Controls.Add(this.buttonSetName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxBasename);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ImeMode.NoControl;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "JoinFilesForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Join Files";
			this.Load += new EventHandler(this.OnLoad);
			this.Closed += new EventHandler(this.OnClosed);
			this.Activated += new EventHandler(this.OnActivated);
			this.ResumeLayout(false);
		}
		#endregion

		private void OnClickCancel(object sender, EventArgs e)
		{
			Close();
		}

		private void OnClickOK(object sender, EventArgs e)
		{
			// thread currently active
			if (joinFilesThread != null)
				return;

			List<string> joinFiles = JoinFileUtil.GetAllFiles(filename);
      // The destination is captured now, so later edits to the text box do not affect the running
      // join or the events fired on success.
      filenameDestination = textBoxBasename.Text;

			buttonOK.Enabled = false;
			WinUtil.SetBusy(this, true);
      
			joinFilesThread = new JoinFilesThread(joinFiles, filenameDestination);
			joinFilesThread.Finished += new JoinFilesThread.FinishedHandler(joinFilesThread_Finished);
			joinFilesThread.Start();
		}

		private void OnClickSetName(object sender, EventArgs e)
		{
			saveFileDialog.FileName = textBoxBasename.Text;
			if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
				textBoxBasename.Text = saveFileDialog.FileName;
		}

		private void OnClosed(object sender, EventArgs e)
		{
			Dispose();
		}

		private void joinFilesThread_Finished(bool success, string filenameDestination, Exception ex)
		{
			// Finished is raised on the join thread, so all form work is marshalled to the main
			// thread.
			ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(
				delegate()
				{
					joinFilesThread = null;
					// The form may have been closed and disposed while the join ran; in that case
					// nothing more is touched.
					if (IsDisposed)
						return;

					WinUtil.SetBusy(this, false);

					if (success)
					{
						// this.filenameDestination is the field captured on OK, not the callback
						// parameter of the same name.
						if (this.filenameDestination != null)
						{
							AppEvents.FireFileDeleted(this.filenameDestination);
							AppEvents.FireFileDownloaded(this.filenameDestination);
						}
						Close();
					}
					else
					{
						if (ex != null)
						{
							MessageBox.Show(this, res["JoinFiles_Error"].Replace("{%INNER_ERROR}", ex.Message).Replace("{%FILENAME}", filename), res["MsgBoxTitle_Error"], MessageBoxButtons.OK, MessageBoxIcon.Information);
							// Only a failure that carries an exception keeps the form open,
							// re-enabling OK for a retry; a failure without one closes the form.
							buttonOK.Enabled = true;
						}
						else
						{
							Close();
						}
					}
				}
			));
		}

		private void OnActivated(object sender, EventArgs e)
		{
			textBoxBasename.Focus();
		}

		private void OnLoad(object sender, EventArgs e)
		{
			using (Graphics g = CreateGraphics())
			{
				WinUtil.FixOKCancel(this, buttonOK, buttonCancel);
				WinUtil.FixButtons(g, new Button[] { buttonOK, buttonCancel });
				
				WinUtil.FixButtons(g, new Button[] { buttonSetName });

				// After the buttons are resized, the text box is stretched to end 8 pixels left of
				// the Set name button.
				textBoxBasename.Width = buttonSetName.Left - textBoxBasename.Left - 8;
			}
		}
	}
}
