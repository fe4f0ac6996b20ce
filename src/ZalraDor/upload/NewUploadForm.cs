/*
 * A three-step wizard dialog that creates a new upload or edits an existing one. The constructor
 * builds a working Upload: a clone when editing, or a fresh one authored with the chat nickname.
 * It hands that Upload to the three panels through Init and shows the first panel. Next moves
 * forward only when the current panel's Verify passes, and Back moves one panel back; panels
 * report readiness through SetNextButtonEnabled. Finish sends the data over RPC on a worker
 * thread, and ResultCallback brings the outcome back to the UI thread to close the form or show a
 * failure message.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.chat;
using NntpApp.nntp.server;
using NntpApp.nntp.upload;
using NntpApp.util;

namespace ZalraDor.upload
{
	public class NewUploadForm : Form
	{
		private static XResource resources;
		private List<NewUploadPanel> panels;
		private bool isEdit;
		private NewUploadPanel currentPanel;
		private Upload dataOriginal;
		private Upload data;
		private IContainer components;
		private Button cancelButton;
		private Button nextButton;
		private Button backButton;
		private NewUploadPanel1 panel1;
		private NewUploadPanel2 panel2;
		private NewUploadPanel3 panel3;
		private Button finishButton;
		private HDividerControl2 divider;

		public static string TitleNew
		{
			get { return resources.Title; }
		}

		public static string TitleEdit
		{
			get { return resources["_title_edit"]; }
		}

		public NewUploadForm(Upload upload, string title, string url, bool isRSS)
		{
			panels = new List<NewUploadPanel>();
			isEdit = false;
			currentPanel = null;
			dataOriginal = null;
			components = null;

			InitializeComponent();
			
			WinUtil.InitColors(this);
			Icon = WinUtil.MainWindow.GetIcon();
			if (upload == null)
			{
				// A new upload opened for RSS takes its title from UploadAdminPanel's resources
				// instead of this form's.
				Text = (!isRSS) ? TitleNew : UploadAdminPanel.resources[("_title_new")];
			}
			else
			{
				Text = TitleEdit;
			}
			backButton.Text = resources[("_btn_back")];
			nextButton.Text = resources[("_btn_next")];
			finishButton.Text = resources[("_btn_finish")];
			cancelButton.Text = resources.Cancel;

			// Panels edit data, never the caller's object; dataOriginal is kept so DoUpload can
			// write the edited fields back once the server update succeeds.
			if (upload != null)
			{
				isEdit = true;
				data = upload.Clone();
				dataOriginal = upload;
			}
			else
			{
				isEdit = false;
				data = new Upload();
				data.Author = ChatUtil.GetNickname();
			}
			if (isRSS)
			{
				// Set for both new and edited uploads whenever isRSS is true.
				data.State = ("failed");
			}
			if (title != null)
			{
				data.Title = title;
			}
			// A supplied url replaces every existing link; otherwise Links is only filled with an
			// empty array when null, so panels never receive null Links.
			if (url != null)
			{
				data.Links = (new string[] { url });
			}
			else if (data.Links == null)
			{
				data.Links = (new string[0]);
			}

			// Must come before ShowPanel, which calls into the panels and needs the panels list
			// filled.
			InitializePanels(data);
			ShowPanel(panel1);
			OnResize();
		}

		private void InitializePanels(Upload upload)
		{
			panels.Add((NewUploadPanel)(panel1));
			panels.Add((NewUploadPanel)(panel2));
			panels.Add((NewUploadPanel)(panel3));
			foreach (NewUploadPanel panel in panels)
			{
				panel.Parent = this;
				panel.Visible = false;
				panel.Init(upload);
			}
		}

		/// <summary>
		/// Hides the previous panel, disables Back only on the first panel, then lets the new panel
		/// re-evaluate the Next button and react to activation.
		/// </summary>
		private void ShowPanel(NewUploadPanel panel)
		{
			if (currentPanel != null)
			{
				currentPanel.Visible = false;
				currentPanel = null;
			}
			currentPanel = panel;
			currentPanel.Visible = true;
			backButton.Enabled = !(panel == panel1);
			panel.CheckNextButtonEnabled();
			panel.PanelActivated();
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			Close();
		}

		private void OnFormLayout(object sender, LayoutEventArgs e)
		{
			using (Graphics graphics = CreateGraphics())
			{
				WinUtil.FixButtons(graphics, new Control[] { backButton, nextButton, cancelButton });
			}
		}

		private void OnResize()
		{
			using (CreateGraphics())
			{
				int top = 8;
				// Panels fill the client width from y=8 and leave 80 pixels of form height for the
				// divider and buttons; for example, a Height of 430 gives panels 430-8-80 = 342
				// high.
				Rectangle bounds = new Rectangle(0, top, ClientRectangle.Width, Height - top - 80);
				foreach (NewUploadPanel panel in panels)
				{
					panel.Bounds = bounds;
				}
			}
		}

		private void OnNextClick(object sender, EventArgs e)
		{
			if (currentPanel.Verify())
			{
				int index = panels.IndexOf(currentPanel);
				index++;
				// On the last panel Next does nothing; Finish takes over there.
				if (index < panels.Count)
				{
					ShowPanel(panels[index]);
				}
			}
		}

		private void StartUpload()
		{
			// Controls are locked before the thread starts so Finish or Cancel cannot be pressed
			// again mid-upload.
			BusyState(true);
			ThreadUtil.StartThread(("NewUploadForm.UploadThread"), DoUpload);
		}

		private void BusyState(bool isBusy)
		{
			WinUtil.SetBusy(this, isBusy);
			backButton.Enabled = !isBusy;
			// Next stays disabled in both states; after an upload only a panel calling
			// SetNextButtonEnabled turns it back on.
			nextButton.Enabled = false;
			cancelButton.Enabled = !isBusy;
			finishButton.Enabled = !isBusy;

		}

		/// <summary>
		/// Runs on the worker thread; every exception is logged and reported through ShowResult
		/// rather than escaping the thread.
		/// </summary>
		private void DoUpload()
		{
			try
			{
				using (RpcClient client = new RpcClient(RpcClient.ServerType.LIGHTWEIGHT))
				{
					if (isEdit)
					{
						UploadRPC.UpdateUpload(client, data.ID, data.Title, data.Links, data.Author, data.Comment, data.Newsgroup, data.CategoryID, data.AddSignature);
						if (dataOriginal != null)
						{
							// Only these fields are copied back, so ID and State on the original
							// stay as they were.
							dataOriginal.Title = data.Title;
							dataOriginal.Links = data.Links;
							dataOriginal.Author = data.Author;
							dataOriginal.Comment = data.Comment;
							dataOriginal.Newsgroup = data.Newsgroup;
							dataOriginal.CategoryID = data.CategoryID;
							dataOriginal.AddSignature = data.AddSignature;
						}
					}
					else
					{
						UploadRPC.CreateUpload(client, data);
					}
				}
				ShowResult(true, null);
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
				ShowResult(false, ex);
			}
		}

		private void ShowResult(bool sucess, Exception error)
		{
			ResultCallback callback = new ResultCallback();
			callback.success = sucess;
			callback.co = this;
			// Queued without waiting, so the worker thread ends while the UI thread handles the
			// result.
			ThreadUtilWindows.RunInMainThreadNoWait(this, callback.cp);
		}

		private void OnBackClick(object sender, EventArgs e)
		{
			int index = panels.IndexOf(currentPanel);
			index--;
			if (index >= 0)
			{
				ShowPanel(panels[index]);
			}
		}

		public void SetNextButtonEnabled(bool isEnabled)
		{
			// On the last panel a ready state enables Finish instead of Next; in every other case
			// Finish is disabled.
			if (isEnabled && currentPanel == panel3)
			{
				nextButton.Enabled = false;
				finishButton.Enabled = true;
			}
			else
			{
				nextButton.Enabled = isEnabled;
				finishButton.Enabled = false;
			}
		}

		private void OnFormActivated(object sender, EventArgs e)
		{
			if (currentPanel != null)
			{
				currentPanel.PanelActivated();
			}
		}

		private void OnFinishClick(object sender, EventArgs e)
		{
			StartUpload();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			cancelButton = (new Button());
			nextButton = (new Button());
			backButton = (new Button());
			finishButton = (new Button());
			divider = (new HDividerControl2());
			panel3 = (new NewUploadPanel3());
			panel2 = (new NewUploadPanel2());
			panel1 = (new NewUploadPanel1());
			SuspendLayout();

			cancelButton.Anchor = (((AnchorStyles.Bottom | AnchorStyles.Right)));
			cancelButton.DialogResult = (DialogResult.Cancel);
			cancelButton.FlatStyle = (FlatStyle.System);
			cancelButton.Location = (new Point(397, 362));
			cancelButton.Name = ("_btn_cancel");
			cancelButton.Size = (new Size(75, 23));
			cancelButton.TabIndex = (1);
			cancelButton.Text = ("_");
			cancelButton.UseVisualStyleBackColor = (true);
			cancelButton.Click += new EventHandler(OnCancelClick);

			nextButton.Anchor = (((AnchorStyles.Bottom | AnchorStyles.Right)));
			nextButton.Location = (new Point(229, 362));
			nextButton.Name = ("_btn_next");
			nextButton.Size = (new Size(75, 23));
			nextButton.TabIndex = (12);
			nextButton.Text = ("_");
			nextButton.UseVisualStyleBackColor = (true);
			nextButton.Click += new EventHandler(OnNextClick);

			backButton.Anchor = (((AnchorStyles.Bottom | AnchorStyles.Right)));
			backButton.Enabled = (false);
			backButton.Location = (new Point(153, 362));
			backButton.Name = ("_btn_back");
			backButton.Size = (new Size(75, 23));
			backButton.TabIndex = (13);
			backButton.Text = ("_");
			backButton.UseVisualStyleBackColor = (true);
			backButton.Click += new EventHandler(OnBackClick);

			finishButton.Anchor = (((AnchorStyles.Bottom | AnchorStyles.Right)));
			finishButton.Enabled = (false);
			finishButton.Location = (new Point(312, 362));
			finishButton.Name = ("_btn_finish");
			finishButton.Size = (new Size(75, 23));
			finishButton.TabIndex = (17);
			finishButton.Text = ("_");
			finishButton.UseVisualStyleBackColor = (true);
			finishButton.Click += new EventHandler(OnFinishClick);

			divider.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
			divider.Location = (new Point(0, 347));
			divider.Name = ("hDividerControl21");
			divider.Size = (new Size(484, 5));
			divider.TabIndex = (18);

			panel3.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
			panel3.Location = (new Point(0, 191));
			panel3.Name = ("newUploadPanel31");
			panel3.Size = (new Size(484, 110));
			panel3.TabIndex = (16);

			panel2.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
			panel2.Location = (new Point(0, 132));
			panel2.Name = ("newUploadPanel21");
			panel2.Size = (new Size(484, 90));
			panel2.TabIndex = (15);

			panel1.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right)));
			panel1.Location = (new Point(0, 60));
			panel1.Name = ("newUploadPanel11");
			panel1.Size = (new Size(484, 78));
			panel1.TabIndex = (14);

			AutoScaleDimensions = (new SizeF(6F, 13F));
			AutoScaleMode = (AutoScaleMode.Font);
			CancelButton = (cancelButton);
			ClientSize = (new Size(484, 397));
			Controls.Add(divider);
			Controls.Add(finishButton);
			Controls.Add(panel3);
			Controls.Add(panel2);
			Controls.Add(panel1);
			Controls.Add(backButton);
			Controls.Add(nextButton);
			Controls.Add(cancelButton);
			FormBorderStyle = (FormBorderStyle.FixedDialog);
			MaximizeBox = (false);
			MinimizeBox = (false);
			Name = ("NewUploadForm");
			SizeGripStyle = (SizeGripStyle.Hide);
			StartPosition = (FormStartPosition.CenterScreen);
			Text = ("NNTPApp - New Upload");
			Activated += new EventHandler(OnFormActivated);
			Layout += new LayoutEventHandler(OnFormLayout);
			ResumeLayout(false);

		}

		static NewUploadForm()
		{
			// Resource strings are loaded once for all instances of the form.
			resources = new XResource(("NewUploadForm"));
		}

		/// <summary>
		/// Carries the upload outcome from the worker thread to the UI thread.
		/// </summary>
		private sealed class ResultCallback
		{
			internal bool success;
			internal NewUploadForm co;

			internal void cp()
			{
				// The form may have been closed while the upload ran; returning here avoids
				// touching a disposed form.
				if (co.IsDisposed)
				{
					return;
				}
				co.BusyState(false);
				if (success)
				{
					// Setting OK before closing tells the caller the upload was saved.
					co.DialogResult = DialogResult.OK;
					co.Close();
				}
				else
				{
					MessageBox.Show(co, NewUploadForm.resources[("_msg_failed")], NewUploadForm.resources[("_title_failed")], MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}
	}
}
