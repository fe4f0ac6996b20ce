/*
 * A wizard step where the user enters one or more upload links and a title, keeping upload.Links
 * and upload.Title in step with two text boxes. After each edit the Next button is enabled only
 * when the title is non-empty and every link passes IsValidUploadLink. On load it lays out the
 * controls and shows the cached website list. It then starts a background thread that refetches
 * the list, fills the table on the UI thread and may paste a matching link from the clipboard. The
 * text handlers read upload, so Init has to run before the user edits anything.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Debug = System.Diagnostics.Debug;
using Process = System.Diagnostics.Process;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.upload;
using NntpApp.nntp.server;
using NntpApp.controls;

namespace ZalraDor.upload
{
	public class NewUploadPanel1 : NewUploadPanel
	{
		/// <summary>
		/// When the link box text starts with this literal, the change handler strips it and keeps
		/// the rest.
		/// </summary>
		const string LinkPrefix = "LINK_PREFIX";

		public NewUploadPanel1() 
		{
			InitializeComponent();
			InitColumns();

			titleLabel.Text = resources["Title"];
			linksLabel.Text = resources["Links"];
			websitesLabel.Text = resources["Link_websites"];
			suggestWebsiteLinkLabel.Text = resources["Suggest_website"];
			// Makes the whole label text the clickable link.
			suggestWebsiteLinkLabel.LinkArea = new LinkArea(0, suggestWebsiteLinkLabel.Text.Length); // entire text
			queryTitleButton.Text = resources["Query_title"];

			// Cancels a pending title query when the panel goes away.
			Disposed += delegate(object sender, EventArgs args) 
			{
				DisposeQueryTitle();
			};
		}

		/// <summary>
		/// Initializes the panel.
		/// <see cref="NewUploadPanel.Init"/>
		/// </summary>
		public override  void Init(Upload upload) 
		{
			this.upload = upload;

			// A missing title is stored as "" so later emptiness checks see a string.
			if (StringUtil.IsNotEmpty(upload.Title)) 
			{
				titleTextBox.Text = upload.Title;
			}
			else 
			{
				upload.Title = "";
			}

			SetLinks(upload.Links);
		}

		/// <summary>
		/// Sets links in UI and variable.
		/// </summary>
		void SetLinks(string[] links) 
		{
			// After this, upload.Links is never null, which AreLinksValid and ClipboardPaste rely
			// on when they read Length.
			if (links == null) 
			{
				links = new string[0];
			}
			if (links == null || links.Length == 0) 
			{
				linksTextBox.Text = "";
				linksTextBox.ReadOnly = false;
			} 
			else if (links.Length == 1) 
			{
				linksTextBox.Text = links[0];
				linksTextBox.ReadOnly = false;
			}
			else 
			{
				// Several links are shown joined, e.g. {"a","b"} as "a; b". The box is made
				// read-only because its change handler would treat the joined text as one link.
				linksTextBox.Text = ListUtil.Join(links, "; ");
				linksTextBox.ReadOnly = true;
			}

			if (upload != null) 
			{
				// Setting the box text above fires linksTextBox_TextChanged, which overwrites
				// upload.Links with the box text. This assignment must come after it to restore
				// the real array.
				upload.Links = links;
			}
		}

		void InitColumns() 
		{
			// The column ids "Category" and "Name" are the fieldId values that websitesTable_Sort
			// receives.
			Table<UploadWebsite>.Column colCategory = websitesTable.AddColumn("Category", resources["colCategory_Header"], 100);
			colCategory.AddText(delegate(UploadWebsite website) { return website.CategoryLocalized; });
			Table<UploadWebsite>.Column colName = websitesTable.AddColumn("Name", resources["colName_Header"], 200);
			colName.AddText(delegate(UploadWebsite website) { return website.Link; });
			websitesTable.CaptureFocus = false;
		}

		public override void CheckNextButtonEnabled() 
		{
			if (Parent != null) 
			{
				// The title query only needs valid links, while Next also needs a title.
				Parent.SetNextButtonEnabled(IsTitleValid() && AreLinksValid());
			}
			queryTitleButton.Enabled = AreLinksValid();
		}

		/// <summary>
		/// Validate <see cref="NewUploadPanel.CheckNextButtonEnabled"/>.
		/// </summary>
		bool IsTitleValid() 
		{
			return StringUtil.IsNotEmpty(upload.Title);
		}

		bool AreLinksValid()
		{
			// An empty link list is never valid.
			if (upload.Links.Length == 0) 
			{
				return false;
			}

			foreach (string link in upload.Links) 
			{
				if (!UploadUtil.IsValidUploadLink(link)) 
				{
					return false;
				}
			}
			return true;
		}

		void titleTextBox_TextChanged(object sender, EventArgs e) 
		{
			// Typing cancels a running title query so its result does not overwrite the user's
			// text.
			DisposeQueryTitle();

			upload.Title = titleTextBox.Text.Trim();
			CheckNextButtonEnabled();

			// Much like users pasting into the Title field
			// convert valid upload links in the title field to upload files
			if (UploadUtil.IsValidUploadLink(upload.Title) && upload.Links.Length == 0) 
			{
				string title = upload.Title;
				upload.Title = "";
				titleTextBox.Text = "";
				SetLinks(new string[] { title });
			}
		}

		void linksTextBox_TextChanged(object sender, EventArgs e) 
		{
			// Setting Text here re-enters this handler with the stripped text, which then does the
			// actual update.
			if (linksTextBox.Text.StartsWith(LinkPrefix))
			{
				linksTextBox.Text = linksTextBox.Text.Substring(LinkPrefix.Length);
				linksTextBox.Select(linksTextBox.Text.Length, 0); // reposition cursor at end
			}

			string link = linksTextBox.Text.Trim();
			// The editable box holds at most one link; whitespace-only text gives an empty list.
			upload.Links = StringUtil.IsNotEmpty(link) ? new string[] { link } : new string[0];
			CheckNextButtonEnabled();
		}
		public override void PanelActivated() 
		{
			linksTextBox.Focus();
		}

		void titleLabel_Click(object sender, EventArgs e) // label
		{
			titleTextBox.Focus();
		}

		void linksLabel_Click(object sender, EventArgs e) // label
		{
			linksTextBox.Focus();
		}

		void NewUploadPanel1_Load(object sender, EventArgs e) 
		{
			using (Graphics graphics = this.CreateGraphics()) 
			{
				WinUtil.FixLayout(graphics, titleLabel);
				WinUtil.FixLayout(graphics, linksLabel);
				WinUtil.FixButtons(graphics, queryTitleButton);
				// The labels may have grown after FixLayout, so both text boxes start 4 pixels
				// right of the wider label.
				int left = Math.Max(titleLabel.Right, linksLabel.Right) + 4;
				int width = websitesTable.Right - left;
				titleTextBox.Left = left;
				titleTextBox.Width = queryTitleButton.Left - 2 - titleTextBox.Left;
				linksTextBox.Left = left;
				linksTextBox.Width = width;
				if (NntpApp.Program.IsFreezoneAdmin) 
				{
					// Only for admins is the edit button shown, and the link box shrinks so it
					// ends 2 pixels before the button.
					editLinksButton.Visible = true; // need room for the button to the right
					linksTextBox.Width = editLinksButton.Left - 2 - linksTextBox.Left;
				}
			}

			LoadConfigTable();
		}

		/// <summary>
		/// If clipboard contains link matching one of provided upload websites: paste
		/// into UploadLinksControl.
		/// </summary>
		///
		/// Also, clears clipboard iff upload link.
		///
		/// <param name="websites"></param>
		void ClipboardPaste(List<UploadWebsite> websites) 
		{
			// Returns early if a valid link is already set, if the clipboard text is not a valid
			// link, or if it matches none of the given websites; a null list skips that match
			// check.
			try 
			{
				// If the upload link is already pasted, don't do it again.
				// I'm not sure what triggers this to run after it has already
				// ran once, but it is bothersome.
				if (upload != null && upload.Links.Length >= 1 &&
					UploadUtil.IsValidUploadLink(upload.Links[0]))
				{
					return;
				}

				string link = Clipboard.GetText();
				if (StringUtil.IsEmpty(link) || !UploadUtil.IsValidUploadLink(link)) 
				{
					return;
				}

				if (websites != null && 
					!UploadUtil.DoesLinkMatchWebsites(link, websites)) 
				{
					return;
				}

				// Setting the text fires linksTextBox_TextChanged, which stores the link in
				// upload.Links. The title defaults to the link in upload only, not in the title
				// box.
				linksTextBox.Text = link;
				if (StringUtil.IsEmpty(upload.Title))
					upload.Title = link;
				Clipboard.Clear();
			}
			catch (Exception exception) 
			{
				// Clipboard access failures are only logged.
				AppLog.Log(exception);
			}
		}

		void LoadConfigTable() 
		{
			// Use the current list, show right away while loading new list
			if (uploadWebsites != null)
			{
				// The list is static, so a panel opened later shows the list an earlier panel
				// loaded.
				ShowConfigTable(uploadWebsites);
			}

			ThreadUtil.StartThread("load-upload-websites", LoadUploadWebsites);
		}

		/// <summary>
		/// Loads UploadWebsites in config table.
		/// </summary>
		/// <param name="uploadWebsites"></param>
		void ShowConfigTable(List<UploadWebsite> uploadWebsites) 
		{
			if (uploadWebsites != null) 
			{
				// The table and the clipboard match both use the language-filtered list.
				uploadWebsites = UploadWebsite.FilterLanguage(uploadWebsites);
				websitesTable.Items = uploadWebsites;
				websitesTable.Refresh();
				ClipboardPaste(uploadWebsites);
			}
		}

		void websitesTable_Sort(List<UploadWebsite> websites, string fieldId, bool ascending) 
		{
			// Any field id other than the two named ones sorts by Link.
			if (fieldId == "Name") 
			{
				websites.Sort(delegate(UploadWebsite website1, UploadWebsite website2) 
				{
					return website1.Name.CompareTo(website2.Name);
				});
			}
			else if (fieldId == "Category") 
			{
				websites.Sort(delegate(UploadWebsite website1, UploadWebsite website2) 
				{
					return website1.CategoryLocalized.CompareTo(website2.CategoryLocalized);
				});
			}
			else 
			{
				websites.Sort(delegate(UploadWebsite website1, UploadWebsite website2) 
				{
					return website1.Link.CompareTo(website2.Link);
				});
			}

			// Descending order is the ascending sort reversed.
			if (!ascending) 
			{
				websites.Reverse();
			}
		}

		void websitesTable_DoubleClickItem(UploadWebsite website, int row, string id) 
		{
			WinUtil.OpenURL(website.Link);
		}

		public override bool Verify() 
		{
			// Non-admins may only submit links that match a loaded upload website.
			if (!NntpApp.Program.IsFreezoneAdmin) 
			{
				foreach(string link in upload.Links) 
				{
					if (!UploadUtil.DoesLinkMatchWebsites(link, uploadWebsites)) 
					{
						MessageBox.Show(this, resources["Upload_link_is_not_valid"], ParentForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return false;
					}
				}
			}

			if (!NntpApp.nntp.chat.ChatUtilWindows.CheckNicknameSet(ParentForm)) 
			{
				return false;
			}

			return true;
		}
		void suggestWebsiteLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) 
		{
			ShowSuggestionForm();
		}

		void ShowSuggestionForm() 
		{
			using (UploadSuggestionForm form = new UploadSuggestionForm()) 
			{
				form.ShowDialog(this);
			}
		}

		void queryTitleButton_Click(object sender, EventArgs e) 
		{
			// Queries only the first link.
			if (upload.Links.Length >= 1) 
			{
				QueryTitle(upload.Links[0]);
			}
		}

		void QueryTitle(string link) 
		{
			if (!UploadUtil.IsValidUploadLink(link)) 
			{
				return;
			}

			// Any earlier query is cancelled before a new one replaces it.
			DisposeQueryTitle();
			queryTitle = new UploadQueryTitle(link, delegate(string title) 
			{
				// Cleared first, so the titleTextBox change below finds no query in
				// DisposeQueryTitle and does not cancel or reset busy state twice.
				queryTitle = null;

				if (IsDisposed) 
				{
					return;
				}
				if (title == null) 
				{
					title = "";
				}

				// Controls are updated on the main thread, and the call waits for that update.
				// Setting the title text also updates upload.Title through the change handler.
				ThreadUtilWindows.RunInMainThreadWait(this, delegate() 
				{
					WinUtil.SetBusy(this, false);
					titleTextBox.Text = title;
					titleTextBox.Select(0, 0);
					queryTitleButton.Enabled = true;
				});
			});
			// The button stays disabled and the panel busy until the callback or DisposeQueryTitle
			// restores them.
			queryTitleButton.Enabled = false;
			WinUtil.SetBusy(this, true);
			queryTitle.Start();
		}

		void DisposeQueryTitle() 
		{
			if (queryTitle != null) 
			{
				queryTitle.Cancel();
				queryTitle = null;

				// UI state is restored only while the controls still exist.
				if (!IsDisposed) 
				{
					WinUtil.SetBusy(this, false);
					queryTitleButton.Enabled = true;
				}
			}
		}

		void editLinksButton_Click(object sender, EventArgs e) 
		{
			using (UploadEditLinksForm form = new UploadEditLinksForm(upload.Links)) 
			{
				// The dialog is placed over the link box, 3 pixels higher, and spans to the edit
				// button's right edge.
				form.Location = PointToScreen(new Point(linksTextBox.Left, linksTextBox.Top - 3)); // 3 is a layout offset
				form.Width = editLinksButton.Right - linksTextBox.Left;
				form.ShowDialog(this);
				// Links are replaced only when the dialog returns a non-null list.
				if (form.Links != null) 
				{
					SetLinks(form.Links);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		void InitializeComponent()
		{
			linksTextBox = new TextBox();
			titleTextBox = new TextBox();
			linksLabel = new Label();
			titleLabel = new Label();
			websitesLabel = new Label();
			websitesTable = new TableUploadWebsite();
			suggestWebsiteLinkLabel = new LinkLabel();
			queryTitleButton = new Button();
			editLinksButton = new Button();
			SuspendLayout();
			// 
			// linksTextBox
			// 
			linksTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			linksTextBox.Location = new Point(46, 20);
			linksTextBox.Name = "linksTextBox";
			linksTextBox.Size = new Size(383, 20);
			linksTextBox.TabIndex = 1;
			linksTextBox.Text = "";
			linksTextBox.TextChanged += new EventHandler(linksTextBox_TextChanged);
			// 
			// titleTextBox
			// 
			titleTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			titleTextBox.Location = new Point(50, 63);
			titleTextBox.Name = "titleTextBox";
			titleTextBox.Size = new Size(313, 20);
			titleTextBox.TabIndex = 2;
			titleTextBox.TextChanged += new EventHandler(titleTextBox_TextChanged);
			// 
			// linksLabel
			// 
			linksLabel.AutoSize = true;
			linksLabel.Location = new Point(12, 24);
			linksLabel.Name = "linksLabel";
			linksLabel.Size = new Size(30, 13);
			linksLabel.TabIndex = 8;
			linksLabel.Text = "linksLabel";
			linksLabel.Click += new EventHandler(linksLabel_Click);
			// 
			// titleLabel
			// 
			titleLabel.AutoSize = true;
			titleLabel.Location = new Point(12, 67);
			titleLabel.Name = "titleLabel";
			titleLabel.Size = new Size(30, 13);
			titleLabel.TabIndex = 7;
			titleLabel.Text = "titleLabel";
			titleLabel.Click += new EventHandler(titleLabel_Click);
			// 
			// websitesLabel
			// 
			websitesLabel.AutoSize = true;
			websitesLabel.Location = new Point(12, 118);
			websitesLabel.Name = "websitesLabel";
			websitesLabel.Size = new Size(54, 13);
			websitesLabel.TabIndex = 12;
			websitesLabel.Text = "websitesLabel";
			// 
			// websitesTable
			// 
			websitesTable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			websitesTable.BackColor = SystemColors.Control;
			websitesTable.CanChangeSelection = true;
			websitesTable.Font = new Font(DefaultFont.FontFamily, 8.25f);
			websitesTable.HeaderHeight = 18;
			websitesTable.ItemHeight = 16;
			websitesTable.Location = new Point(15, 138);
			websitesTable.Name = "websitesTable";
			websitesTable.ScrollBarAlwaysVisible = false;
			websitesTable.SelectionMode = SelectionMode.One;
			websitesTable.Size = new Size(414, 150);
			websitesTable.TabIndex = 11;
			websitesTable.Sort += new Table<UploadWebsite>.SortEventHandler(websitesTable_Sort);
			websitesTable.DoubleClickItem += new Table<UploadWebsite>.ClickItemHandler(websitesTable_DoubleClickItem);
			// 
			// suggestWebsiteLinkLabel
			// 
			suggestWebsiteLinkLabel.AutoSize = true;
			suggestWebsiteLinkLabel.LinkColor = Color.DarkBlue;
			suggestWebsiteLinkLabel.Location = new Point(12, 295);
			suggestWebsiteLinkLabel.Name = "suggestWebsiteLinkLabel";
			suggestWebsiteLinkLabel.Size = new Size(108, 13);
			suggestWebsiteLinkLabel.TabIndex = 13;
			suggestWebsiteLinkLabel.TabStop = true;
			suggestWebsiteLinkLabel.Text = "suggestWebsiteLinkLabel";
			suggestWebsiteLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(suggestWebsiteLinkLabel_LinkClicked);
			// 
			// queryTitleButton
			// 
			queryTitleButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			queryTitleButton.Location = new Point(369, 61);
			queryTitleButton.Name = "queryTitleButton";
			queryTitleButton.Size = new Size(60, 23);
			queryTitleButton.TabIndex = 3;
			queryTitleButton.Text = "queryTitleButton";
			queryTitleButton.UseVisualStyleBackColor = true;
			queryTitleButton.Click += new EventHandler(queryTitleButton_Click);
			// 
			// editLinksButton
			// 
			editLinksButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			editLinksButton.Location = new Point(397, 19);
			editLinksButton.Name = "editLinksButton";
			editLinksButton.Size = new Size(32, 23);
			editLinksButton.TabIndex = 14;
			editLinksButton.Text = "editLinksButton";
			editLinksButton.UseVisualStyleBackColor = true;
			editLinksButton.Visible = false;
			editLinksButton.Click += new EventHandler(editLinksButton_Click);
			// 
			// NewUploadPanel1
			// 
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(editLinksButton);
			Controls.Add(queryTitleButton);
			Controls.Add(suggestWebsiteLinkLabel);
			Controls.Add(websitesTable);
			Controls.Add(websitesLabel);
			Controls.Add(linksTextBox);
			Controls.Add(titleTextBox);
			Controls.Add(linksLabel);
			Controls.Add(titleLabel);
			Name = "NewUploadPanel1";
			Size = new Size(444, 377);
			Load += new EventHandler(NewUploadPanel1_Load);
			ResumeLayout(false);
			PerformLayout();
		}

		///////////////////////////////////////////////////////////////////////

		Upload upload;
		/// <summary>
		/// Set only while a title query runs; cleared by its callback or by DisposeQueryTitle.
		/// </summary>
		UploadQueryTitle   queryTitle; // can be null

		/// <summary>Asynchronously load list of UploadWebsites.</summary>
		static List<UploadWebsite> uploadWebsites = null;

		System.ComponentModel.IContainer components = null;
		TextBox linksTextBox;
		TextBox titleTextBox;
		Label linksLabel;
		Label titleLabel;
		TableUploadWebsite websitesTable;
		Label websitesLabel;
		LinkLabel suggestWebsiteLinkLabel;
		Button queryTitleButton;
		Button editLinksButton;

		///////////////////////////////////////////////////////////////////////

		void LoadUploadWebsites() 
		{
			// Tries at most 5 fetches, sleeping one second after each failure. If all fail, the
			// static list keeps its previous value, possibly null.
			for (int i = 0; i < 5; i++)
			{
				if (IsDisposed)
				{
					return;
				}

				try
				{
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.MainServer))
					{
						uploadWebsites = UploadRPC.GetUploadWebsites(rpc);
					}
				}
				catch
				{
					Thread.Sleep(1000);
					continue;
				}
				break;
			}

			// Hands the list to the UI thread without waiting, skipping it if the panel was
			// disposed meanwhile.
			if (!IsDisposed) 
			{
				ThreadUtilWindows.RunInMainThreadNoWait(this, delegate()
				{
					ShowConfigTable(uploadWebsites);
				});
			}
		}
	}
}
