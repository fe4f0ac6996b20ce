/*
 * A wizard page where the user enters the link or links and the title for the Upload object passed
 * to Init. Each text box handler writes its text into upload.Title or upload.Links and then
 * recomputes whether the parent's Next button is enabled. On load, the panel fixes its layout and
 * starts a background thread that fetches the supported website list over RPC. That list is cached
 * in a static field, shown in the table on the UI thread, and used both to prefill the link from
 * the clipboard and, for non-admins, by Verify. A title query can run asynchronously; typing a
 * title, starting a new query or disposing the panel cancels it.
 */
using NntpApp.controls;
using NntpApp.nntp.chat;
using NntpApp.nntp.server;
using NntpApp.util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace NntpApp.nntp.upload
{
    public class NewUploadPanel1 : NewUploadPanel
    {
        /// <summary>
        /// The object this page edits, set by Init. The handlers dereference it without a null
        /// check, so Init must run before the user can type or click.
        /// </summary>
        private Upload upload;
        /// <summary>
        /// The title query now running, or null when none is running. Only one exists at a time,
        /// because QueryTitle stops the previous one first.
        /// </summary>
        private UploadQueryTitle uploadQueryTitle;

        /// <summary>
        /// Shared by every instance of this panel and null until a fetch succeeds. A panel opened
        /// later shows the cached list at once while a new fetch refreshes it.
        /// </summary>
        private static List<UploadWebsite> websites = null;

        private IContainer components = null;
        private TextBox editLink;
        private TextBox editTitle;
        private Label labelTitle;
        private Label labelLink;
        private TableUploadWebsite tableLinks;
        private Label labelMoreLinks;
        private LinkLabel LinkLabelSuggestWebsite;
        private Button btnQueryTitle;
        private Button btnEditLinks;

		static NewUploadPanel1()
        {
        }

        /// <summary>
        /// The localized texts are assigned after InitializeComponent because the controls exist
        /// only from then on.
        /// </summary>
        public NewUploadPanel1()
        {
            components = null;
            uploadQueryTitle = null;
            InitializeComponent();
            InitTable();
            labelTitle.Text = resources["TITLE"];
            labelLink.Text = resources["LINK"];
            labelMoreLinks.Text = resources["MORE_LINKS"];
            LinkLabelSuggestWebsite.Text = resources["SUGGEST_NEW_WEBSITE"];
            // The link area is rebuilt from the localized text length, so the whole label stays
            // clickable whatever the translation's length.
            LinkLabelSuggestWebsite.LinkArea = new LinkArea(0, LinkLabelSuggestWebsite.Text.Length);
            btnQueryTitle.Text = resources["AUTO_SET_TITLE"];

            // Cancels any running title query when the panel goes away.
            Disposed += new EventHandler(NewUploadPanel1_Disposed);
        }

        /// <summary>
        /// A non-empty title is copied into the box, which raises editTitle_TextChanged to store
        /// the trimmed text back; otherwise the title is normalized to "" so later checks see a
        /// string.
        /// </summary>
        public override void Init(Upload upload)
        {
            this.upload = upload;
            if (StringUtil.IsNotEmpty(upload.Title))
                editTitle.Text = upload.Title;
            else
                upload.Title = "";
            SetLinks(upload.Links);
        }

        /// <summary>
        /// A null array is treated as empty. Zero or one link can be edited directly. Two or more
        /// links are joined for display and made read-only, since editLink_TextChanged turns
        /// whatever text the box holds into a single link. For example, {"a","b"} shows "a; b".
        /// </summary>
        private void SetLinks(string[] ss)
        {
            if (ss == null) ss = new string[0];
            if (ss == null || ss.Length == 0)
            {
                editLink.Text = "";
                editLink.ReadOnly = false;
            }
            else if (ss.Length == 1)
            {
                editLink.Text = ss[0];
                editLink.ReadOnly = false;
            }
            else
            {
                editLink.Text = ListUtil.Join(ss, "; ");
                editLink.ReadOnly = true;
            }
            // Setting editLink.Text above raises editLink_TextChanged, which replaces upload.Links
            // with one element holding the joined text. This line restores the real array
            // afterwards, so it must stay after the text assignment.
            if (upload != null)
                upload.Links = ss;
        }

        private void InitTable()
        {
            Table<UploadWebsite>.Column col;
            // The column keys "category" and "link" are the strings tableLinks_Sort compares
            // against.
            col = tableLinks.AddColumn("category", NewUploadPanel.resources["CATEGORY"], 100);
            col.AddText(delegate(UploadWebsite item)
                            {
                                return item.CategoryLocalized;
                            });
            col = tableLinks.AddColumn("link", NewUploadPanel.resources["LINK"], 200);
            col.AddText(delegate(UploadWebsite item)
                            {
                                return item.Link;
                            });
            tableLinks.CaptureFocus = false;
        }

        /// <summary>
        /// Next requires a non-empty title and a full set of valid links, whereas the title button
        /// only needs valid links. Parent is null while the page is not hosted, and then only the
        /// button is updated.
        /// </summary>
        public override void CheckNextButtonEnabled()
        {
            if (Parent != null)
                Parent.SetNextButtonEnabled(CheckTitle() && CheckLinks());
            btnQueryTitle.Enabled = CheckLinks();
        }

        private bool CheckTitle()
        {
            return StringUtil.IsNotEmpty(upload.Title);
        }

        /// <summary>
        /// An empty list fails, and so does any single invalid link.
        /// </summary>
        private bool CheckLinks()
        {
            if (upload.Links.Length == 0) return false;
            foreach (string link in upload.Links)
            {
                if (!UploadUtil.IsValidUploadLink(link))
                    return false;
            }
            return true;
        }

        private void editTitle_TextChanged(object sender, EventArgs e)
        {
            // Any edit to the title cancels a running query, so its result cannot overwrite what
            // the user typed.
            StopQueryTitle();
            upload.Title = editTitle.Text.Trim();
            CheckNextButtonEnabled();

            // A valid link typed or pasted into the title while no link is set is moved to the
            // link field and the title is cleared. Clearing editTitle.Text re-enters this handler
            // with empty text, which only stores "" and rechecks the buttons.
            if (UploadUtil.IsValidUploadLink(upload.Title) &&
                upload.Links.Length == 0)
            {
                string s = upload.Title;
                upload.Title = "";
                editTitle.Text = "";
                SetLinks(new string[] { s });
            }
        }

        private void editLink_TextChanged(object sender, EventArgs e)
        {
            if (editLink.Text.StartsWith("; "))
            {
                editLink.Text = editLink.Text.Substring("; ".Length);
                editLink.Select(editLink.Text.Length, 0);
            }

            string s = editLink.Text.Trim();
            // The whole trimmed text becomes one link, even if it contains separators. Empty text
            // gives an empty array, so CheckLinks fails.
            upload.Links = !StringUtil.IsNotEmpty(s)
                               ? new string[0]
                               : new string[] {s};
            CheckNextButtonEnabled();
        }

        public override void PanelActivated()
        {
            editLink.Focus();
        }

        private void labelTitle_Click(object sender, EventArgs e)
        {
            editTitle.Focus();
        }

        private void labelLink_Click(object sender, EventArgs e)
        {
            editLink.Focus();
        }


        private void NewUploadPanel_Load(object sender, EventArgs e)
        {
            // Labels and the button are resized for the current font first, because the positions
            // below are computed from their new edges.
            using (Graphics g = CreateGraphics())
            {
                WinUtil.FixLayout(g, labelTitle);
                WinUtil.FixLayout(g, labelLink);
                WinUtil.FixButtons(g, btnQueryTitle);

                // The edit boxes start 4 pixels right of the wider label. For example, label right
                // edges of 42 and 45 give x = 49.
                int x = Math.Max(labelTitle.Right, labelLink.Right) + 4;
                int w = tableLinks.Right - x;

                editTitle.Left = x;
                editTitle.Width = (int) (btnQueryTitle.Left - 2 - editTitle.Left);

                editLink.Left = x;
                editLink.Width = w;
                // Only admins see the edit-links button, and the link box then stops 2 pixels
                // before it instead of reaching the table's right edge.
                if (NntpApp.Program.IsFreezoneAdmin)
                {
                    btnEditLinks.Visible = true;
                    editLink.Width = (int) (btnEditLinks.Left - 2 - editLink.Left);
                }
            }
            FetchWebsites();
        }

        private void CheckClipboard(List<UploadWebsite> ms)
        {
            try
            {
                // An existing valid first link is never overwritten by clipboard content.
                if (upload != null && upload.Links.Length >= 1 &&
                    UploadUtil.IsValidUploadLink(upload.Links[0]))
                    return;

                string uri = System.Windows.Forms.Clipboard.GetText();
                if (StringUtil.IsEmpty(uri) || !UploadUtil.IsValidUploadLink(uri))
                    return;

                // When the website list is known, clipboard text that matches no listed website is
                // ignored.
                if (ms != null && !UploadUtil.DoesLinkMatchWebsites(uri, ms))
                    return;

                // Setting the text raises editLink_TextChanged, which stores the link in
                // upload.Links. If no title is set yet, the link also goes into the title as a
                // placeholder until a real title is fetched.
                editLink.Text = uri;
                if (StringUtil.IsEmpty(upload.Title))
                    upload.Title = uri;
                // Clearing the clipboard keeps a later panel from picking up the same link again.
                System.Windows.Forms.Clipboard.Clear();
            }
            catch (Exception ex)
            {
                // Clipboard access can throw, for example when another process holds the
                // clipboard, so failures are logged and the prefill is skipped.
                AppLog.Log(ex);
            }
        }

        private void FetchWebsites()
        {
            // The cached list is shown immediately, and the thread below still fetches a fresh
            // copy.
            if (websites != null)
                ShowWebsites(websites);
            ThreadUtil.StartThread("Get Upload Websites", delegate
                                                              {
                                                                  int maxTries = 5;

                                                                  // Up to five attempts are made, with a one-second
                                                                  // pause after each failure. The loop returns early
                                                                  // once the panel is disposed. If every attempt
                                                                  // fails, websites keeps its earlier value, possibly
                                                                  // null, which ShowWebsites ignores.
                                                                  for (int i = 0; i < maxTries; i++)
                                                                  {
                                                                      if (IsDisposed)
                                                                          return;

                                                                      try
                                                                      {
                                                                          using (
                                                                              RpcClient freezoneConn =
                                                                                  new RpcClient(
                                                                                      RpcClient.ServerType.Freezone)
                                                                              )
                                                                          {
                                                                              websites =
                                                                                  UploadRPC.
                                                                                      GetUploadWebsites(freezoneConn);
                                                                          }
                                                                      }
                                                                      catch
                                                                      {
                                                                          Thread.Sleep(1000);
                                                                          continue;
                                                                      }
                                                                      break;
                                                                  }
                                                                  if (!IsDisposed)
                                                                  {
                                                                      // The result is handed to the UI thread without
                                                                      // waiting, since table and clipboard work must run
                                                                      // there.
                                                                      ThreadUtilWindows.RunInMainThreadNoWait(
                                                                          this,
                                                                          delegate
                                                                              {
                                                                                  ShowWebsites(websites);
                                                                              });
                                                                  }
                                                              });
        }

        private void ShowWebsites(List<UploadWebsite> ms)
        {
            // The list is filtered by language for display and for clipboard matching. The
            // unfiltered list stays in websites, which Verify checks against.
            if (ms != null)
            {
                ms = UploadWebsite.FilterLanguage(ms);
                tableLinks.Items = ms;
                tableLinks.Refresh();
                CheckClipboard(ms);
            }
        }

        private void tableLinks_Sort(List<UploadWebsite> list, string column, bool ascending)
        {
            // Any other column key sorts by Name. A descending sort is produced by reversing the
            // ascending result.
            if (column == "category")
                list.Sort(delegate(UploadWebsite a, UploadWebsite b)
                                                   {
                                                       return
                                                           a.CategoryLocalized.CompareTo(
                                                               b.CategoryLocalized);
                                                   });
            else if (column == "link")
                list.Sort(delegate(UploadWebsite a, UploadWebsite b)
                                                   {
                                                       return
                                                           a.Link.CompareTo(b.Link);
                                                   });
            else
                list.Sort(delegate(UploadWebsite a, UploadWebsite b)
                                                   {
                                                       return
                                                           a.Name.CompareTo(b.Name);
                                                   });
            if (!ascending)
                list.Reverse();
        }

        private void tableLinks_DoubleClickItem(UploadWebsite row, int col, string header)
        {
            // A double-click opens the website's address.
            WinUtil.OpenURL(row.Link);
        }

        public override bool Verify()
        {
            // For non-admins, each link must match a listed website, and the first mismatch shows
            // a warning and returns false. Admins skip this check.
            if (!NntpApp.Program.IsFreezoneAdmin)
            {
                // Check that every link belongs to a supported website
                foreach (string s in upload.Links)
                {
                    if (!UploadUtil.DoesLinkMatchWebsites(s, websites))
                    {
                        MessageBox.Show(this, NntpApp.nntp.upload.NewUploadPanel.resources["UPLOAD_WEBSITE_NOT_SUPPORTED_ERROR"],
                                        ParentForm.Text,
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return false;
                    }
                }
            }

            // A nickname must also be set before the page is accepted.
            if (!ChatUtilWindows.CheckNicknameSet(ParentForm))
                return false;
            return true;
        }

        private void LinkLabelSuggestNewWebsite_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ShowSuggestWebsite();
        }

        private void ShowSuggestWebsite()
        {
            using (UploadSuggestionForm f = new UploadSuggestionForm())
                f.ShowDialog(this);
        }

        private void btnQueryTitle_Click(object sender, EventArgs e)
        {
            // Only the first link is used to look up a title.
            if (upload.Links.Length >= 1)
                QueryTitle(upload.Links[0]);
        }

        private void QueryTitle(string uri)
        {
            // An invalid link does nothing, and the button and busy state stay unchanged.
            if (!UploadUtil.IsValidUploadLink(uri))
                return;

            StopQueryTitle();
            uploadQueryTitle = new UploadQueryTitle(uri, uploadQueryTitle_Finished);
            // The button stays disabled and the panel busy until uploadQueryTitle_Finished or
            // StopQueryTitle restores them.
            btnQueryTitle.Enabled = false;
            WinUtil.SetBusy(this, true);
            uploadQueryTitle.Start();
        }

        private void StopQueryTitle()
        {
            // Does nothing when no query is running. After disposal, only the query is cancelled,
            // because the controls can no longer be updated.
            if (uploadQueryTitle != null)
            {
                uploadQueryTitle.Cancel();
                uploadQueryTitle = null;
                if (!IsDisposed)
                {
                    WinUtil.SetBusy(this, false);
                    btnQueryTitle.Enabled = true;
                }
            }
        }

        private void uploadQueryTitle_Finished(string title)
        {
            // The field is cleared first, so that the editTitle_TextChanged raised by setting the
            // text below finds no query to cancel.
            uploadQueryTitle = null;
            if (!IsDisposed)
            {
                if (title == null)
                    title = "";
                // The update is marshalled to the UI thread and waited for. A null result is shown
                // as an empty title, and the caret is moved to the start so the beginning of a
                // long title is visible.
                ThreadUtilWindows.RunInMainThreadWait(this,
                                                      delegate
                                                          {
                                                              WinUtil.SetBusy(this, false);
                                                              editTitle.Text = title;
                                                              editTitle.Select(0, 0);
                                                              btnQueryTitle.Enabled = true;
                                                          });
            }
        }

        private void btnEditLinks_Click(object sender, EventArgs e)
        {
            // The dialog is placed over the link box, 3 pixels higher, and spans to the button's
            // right edge. A null Links value counts as cancel; otherwise SetLinks may make the box
            // read-only for multiple links.
            using (UploadEditLinksForm f = new UploadEditLinksForm(upload.Links))
            {
                Point p = PointToScreen(new Point(editLink.Left, editLink.Top - 3));
                f.Location = p;
                f.Width = btnEditLinks.Right - editLink.Left;
                f.ShowDialog(this);
                if (f.Links != null)
                    SetLinks(f.Links);
            }
        }

        /// <summary>Clean up any resources being used.</summary>
        protected override void Dispose(bool disposing)
        {
            // The components container is only disposed on an explicit dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Accessor

        #region Windows Form Designer generated code

        /// <summary>Required method for Designer support - do not modify the contents of this method with the code editor.</summary>
        private void InitializeComponent()
        {
            this.editLink = new System.Windows.Forms.TextBox();
            this.editTitle = new System.Windows.Forms.TextBox();
            this.labelLink = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.labelMoreLinks = new System.Windows.Forms.Label();
            this.tableLinks = new NntpApp.controls.TableUploadWebsite();
            this.LinkLabelSuggestWebsite = new System.Windows.Forms.LinkLabel();
            this.btnQueryTitle = new System.Windows.Forms.Button();
            this.btnEditLinks = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // editLink
            // 
            this.editLink.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                                                | System.Windows.Forms.AnchorStyles.Right)));
            this.editLink.Location = new System.Drawing.Point(46, 20);
            this.editLink.Name = "editLink";
            this.editLink.Size = new System.Drawing.Size(383, 20);
            this.editLink.TabIndex = 1;
            this.editLink.Text = "http://www.example.com";
            this.editLink.TextChanged += new System.EventHandler(this.editLink_TextChanged);
            // 
            // editTitle
            // 
            this.editTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                                                                                 | System.Windows.Forms.AnchorStyles.Right)));
            this.editTitle.Location = new System.Drawing.Point(50, 63);
            this.editTitle.Name = "editTitle";
            this.editTitle.Size = new System.Drawing.Size(313, 20);
            this.editTitle.TabIndex = 2;
            this.editTitle.TextChanged += new System.EventHandler(this.editTitle_TextChanged);
            // 
            // labelLink
            // 
            this.labelLink.AutoSize = true;
            this.labelLink.Location = new System.Drawing.Point(12, 24);
            this.labelLink.Name = "labelLink";
            this.labelLink.Size = new System.Drawing.Size(30, 13);
            this.labelLink.TabIndex = 8;
            this.labelLink.Text = @"Link:";
            this.labelLink.Click += new System.EventHandler(this.labelLink_Click);
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Location = new System.Drawing.Point(12, 67);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(30, 13);
            this.labelTitle.TabIndex = 7;
            this.labelTitle.Text = @"Title:";
            this.labelTitle.Click += new System.EventHandler(this.labelTitle_Click);
            // 
            // labelMoreLinks
            // 
            this.labelMoreLinks.AutoSize = true;
            this.labelMoreLinks.Location = new System.Drawing.Point(12, 118);
            this.labelMoreLinks.Name = "labelMoreLinks";
            this.labelMoreLinks.Size = new System.Drawing.Size(54, 13);
            this.labelMoreLinks.TabIndex = 12;
            this.labelMoreLinks.Text = @"websites:";
            // 
            // tableLinks
            // 
            this.tableLinks.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLinks.BackColor = System.Drawing.SystemColors.Control;
            this.tableLinks.CanChangeSelection = true;
            this.tableLinks.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tableLinks.HeaderHeight = 18;
            this.tableLinks.ItemHeight = 16;
            this.tableLinks.Location = new System.Drawing.Point(15, 138);
            this.tableLinks.Name = "tableLinks";
            this.tableLinks.ScrollBarAlwaysVisible = false;
            this.tableLinks.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.tableLinks.Size = new System.Drawing.Size(414, 150);
            this.tableLinks.TabIndex = 11;
            this.tableLinks.Sort += new NntpApp.controls.Table<NntpApp.nntp.upload.UploadWebsite>.SortEventHandler(this.tableLinks_Sort);
            this.tableLinks.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.upload.UploadWebsite>.ClickItemHandler(this.tableLinks_DoubleClickItem);
            // 
            // LinkLabelSuggestWebsite
            // 
            this.LinkLabelSuggestWebsite.AutoSize = true;
            this.LinkLabelSuggestWebsite.LinkColor = System.Drawing.Color.DarkBlue;
            this.LinkLabelSuggestWebsite.Location = new System.Drawing.Point(12, 295);
            this.LinkLabelSuggestWebsite.Name = "LinkLabelSuggestWebsite";
            this.LinkLabelSuggestWebsite.Size = new System.Drawing.Size(108, 13);
            this.LinkLabelSuggestWebsite.TabIndex = 13;
            this.LinkLabelSuggestWebsite.TabStop = true;
            this.LinkLabelSuggestWebsite.Text = @"Suggest new website";
            this.LinkLabelSuggestWebsite.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelSuggestNewWebsite_LinkClicked);
            // 
            // btnQueryTitle
            // 
            this.btnQueryTitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnQueryTitle.Location = new System.Drawing.Point(369, 61);
            this.btnQueryTitle.Name = "btnQueryTitle";
            this.btnQueryTitle.Size = new System.Drawing.Size(60, 23);
            this.btnQueryTitle.TabIndex = 3;
            this.btnQueryTitle.Text = @"Set Title";
            this.btnQueryTitle.UseVisualStyleBackColor = true;
            this.btnQueryTitle.Click += new System.EventHandler(this.btnQueryTitle_Click);
            // 
            // btnEditLinks
            // 
            this.btnEditLinks.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnEditLinks.Location = new System.Drawing.Point(397, 19);
            this.btnEditLinks.Name = "btnEditLinks";
            this.btnEditLinks.Size = new System.Drawing.Size(32, 23);
            this.btnEditLinks.TabIndex = 14;
            this.btnEditLinks.Text = @"...";
            this.btnEditLinks.UseVisualStyleBackColor = true;
            this.btnEditLinks.Visible = false;
            this.btnEditLinks.Click += new System.EventHandler(this.btnEditLinks_Click);
            // 
            // NewUploadPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnEditLinks);
            this.Controls.Add(this.btnQueryTitle);
            this.Controls.Add(this.LinkLabelSuggestWebsite);
            this.Controls.Add(this.tableLinks);
            this.Controls.Add(this.labelMoreLinks);
            this.Controls.Add(this.editLink);
            this.Controls.Add(this.editTitle);
            this.Controls.Add(this.labelLink);
            this.Controls.Add(this.labelTitle);
            this.Name = "NewUploadPanel";
            this.Size = new System.Drawing.Size(444, 377);
            this.Load += new System.EventHandler(this.NewUploadPanel_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Events

        private void NewUploadPanel1_Disposed(object inSender, EventArgs inE)
        {
            StopQueryTitle();
        }

        #endregion

        #endregion
    }
}
