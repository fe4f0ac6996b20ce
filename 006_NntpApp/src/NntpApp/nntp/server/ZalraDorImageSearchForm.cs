/*
 * Runs paged image searches and shows the results as thumbnails in a search panel. The user types
 * a query or picks an image-search bookmark in the combo box. CmdSearch then checks the text,
 * cancels any running loader, disables input and starts a ThumbnailSearchLoader for the current
 * page, passing this panel. SetupPages and AddThumbnails build the page links and fill the
 * thumbnail control, and Finished re-enables input only for the loader that is still current. Page
 * links and the previous/next buttons all set cur_image and rerun CmdSearch, while the combo box
 * list follows the shared bookmark list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using NntpApp.forms;
using wx.Controls;
using NntpApp.util;
using NntpApp.nntp.thumbnail;
using NntpApp.controls;
using NntpApp.nntp.bookmark;

namespace NntpApp.nntp.server
{
	public class ZalraDorImageSearchForm : SearchPanel, IThumbnailPanel, BookmarkTab {

		private static XResource MSG = new XResource(/*NOI18N*/"nntp.server.ZalraDorImageSearchForm");

		private ThumbnailLoader cur_loader = null;
		/// <summary>
		/// Current page number, starting at 1; it is reset to 1 whenever the query text changes.
		/// </summary>
		private int cur_image = 1;
		/// <summary>
		/// The last query run; CmdSearch compares against it to decide whether to reset the page,
		/// and GetLink embeds it.
		/// </summary>
		private string cur_search = null;
		private Label label1;
		private Button BtnSearch;
		private ThumbnailControl thumbnails;
		private LinkListControl linkList1;
		private Label label2;
		private ImageButtonBar imgBar;
		private NavigationButton navButtons;

		private ComboBox cbxSearch;
		private Label lblSearch;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The same delegate instance is kept so Dispose can remove it from the shared BookmarkList
		/// event, which otherwise would keep referencing this panel.
		/// </summary>
		BookmarkList.BookmarksChangedHandler aux;
		
		public ZalraDorImageSearchForm() {
			InitializeComponent();
			
			imgBar.SetArticleCommands(thumbnails.ArticleCommands);
			
			navButtons.PreviousClicked += new EventHandler(CmdPrevious);
			navButtons.NextClicked += new EventHandler(CmdNext);
			navButtons.AddHandler(this);
			navButtons.AddHandler(thumbnails);

			aux = new BookmarkList.BookmarksChangedHandler(BookmarksChanged);
			BookmarkList.Instance.BookmarksChanged += aux;
			// Called once directly so the combo box is filled before any change event arrives.
			BookmarksChanged();

			SearchForm.AlignAndLocalizeControls(label1, cbxSearch, BtnSearch);

			label2.Text = MSG["nntp.server.ZalraDorImageSearchForm.label2"];
			lblSearch.Text = MSG["nntp.server.ZalraDorImageSearchForm.lblSearch"];
		}

		private void BookmarksChanged() {
			List<Bookmark> newItems = new List<Bookmark>();
			// Only IMAGE_SEARCH bookmarks are listed; the items are Bookmark objects, which
			// SelectItem casts back.
			newItems.AddRange(BookmarkList.Instance.GetList(BookmarkType.IMAGE_SEARCH));

			cbxSearch.Items.Clear();
			cbxSearch.Items.AddRange(newItems.ToArray());
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Unsubscribing and cancelling the loader happen before the base disposal tears
				// down the controls.
				BookmarkList.Instance.BookmarksChanged -= aux;
				StopLoader();
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.BtnSearch = new System.Windows.Forms.Button();
			this.thumbnails = new NntpApp.forms.ThumbnailControl();
			this.linkList1 = new NntpApp.controls.LinkListControl();
			this.label2 = new System.Windows.Forms.Label();
			this.imgBar = new NntpApp.controls.ImageButtonBar();
			this.navButtons = new NntpApp.controls.NavigationButton();
			this.cbxSearch = new System.Windows.Forms.ComboBox();
			this.lblSearch = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(8, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 23);
			this.label1.TabIndex = 1;
			this.label1.Text = "Image Search";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// BtnSearch
			// 
			this.BtnSearch.Enabled = false;
			this.BtnSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.BtnSearch.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.BtnSearch.Location = new System.Drawing.Point(352, 15);
			this.BtnSearch.Name = "BtnSearch";
			this.BtnSearch.Size = new System.Drawing.Size(56, 23);
			this.BtnSearch.TabIndex = 5;
			this.BtnSearch.Text = "Search";
			this.BtnSearch.Click += new System.EventHandler(this.CmdSearch);
			// 
			// thumbnails
			// 
            this.thumbnails.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom;
			this.thumbnails.AutoScroll = true;
			this.thumbnails.AutoScrollMinSize = new System.Drawing.Size(1, 15);
			this.thumbnails.Location = new System.Drawing.Point(16, 104);
			this.thumbnails.Name = "thumbnails";
			this.thumbnails.Size = new System.Drawing.Size(768, 240);
			this.thumbnails.TabIndex = 6;
			// 
			// linkList1
			// 
            this.linkList1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.linkList1.ColorMouseOver = System.Drawing.Color.Red;
			this.linkList1.ColorNormal = System.Drawing.Color.MediumBlue;
			this.linkList1.ColorText = System.Drawing.Color.Black;
			this.linkList1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Underline);
			this.linkList1.FontText = new System.Drawing.Font("Microsoft Sans Serif", 8F);
			this.linkList1.HSpace = 5;
			this.linkList1.Location = new System.Drawing.Point(64, 48);
			this.linkList1.Name = "linkList1";
			this.linkList1.Size = new System.Drawing.Size(728, 24);
			this.linkList1.TabIndex = 7;
			this.linkList1.Visible = false;
			// 
			// label2
			// 
			this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label2.Location = new System.Drawing.Point(8, 45);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(48, 21);
			this.label2.TabIndex = 8;
			this.label2.Text = "Pages:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.label2.Visible = false;
			// 
			// imgBar
			// 
			this.imgBar.Location = new System.Drawing.Point(184, 72);
			this.imgBar.Name = "imgBar";
			this.imgBar.Size = new System.Drawing.Size(680, 24);
			this.imgBar.TabIndex = 11;
			this.imgBar.Visible = false;
			// 
			// navButtons
			// 
			this.navButtons.Location = new System.Drawing.Point(16, 72);
			this.navButtons.Name = "navButtons";
			this.navButtons.Size = new System.Drawing.Size(160, 24);
			this.navButtons.TabIndex = 12;
			this.navButtons.Visible = false;
			// 
			// cbxSearch
			// 
			this.cbxSearch.ItemHeight = 13;
			this.cbxSearch.Location = new System.Drawing.Point(88, 16);
			this.cbxSearch.Name = "cbxSearch";
			this.cbxSearch.Size = new System.Drawing.Size(256, 21);
			this.cbxSearch.TabIndex = 13;
			this.cbxSearch.SelectionChangeCommitted += new System.EventHandler(this.CmdSelected);
			this.cbxSearch.TextChanged += new System.EventHandler(this.TextStart);
			this.cbxSearch.SelectedValueChanged += new System.EventHandler(this.OnEvent);
			// 
			// lblSearch
			// 
            this.lblSearch.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.lblSearch.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblSearch.Location = new System.Drawing.Point(16, 96);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new System.Drawing.Size(544, 23);
			this.lblSearch.TabIndex = 14;
			this.lblSearch.Text = "Could not find any images matching your search criteria";
			this.lblSearch.Visible = false;
			// 
			// ZalraDorImageSearchForm
			// 
			this.Controls.Add(this.lblSearch);
			this.Controls.Add(this.cbxSearch);
			this.Controls.Add(this.navButtons);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.linkList1);
			this.Controls.Add(this.thumbnails);
			this.Controls.Add(this.BtnSearch);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.imgBar);
			this.Name = "ZalraDorImageSearchForm";
			this.Size = new System.Drawing.Size(800, 357);
			this.Load += new System.EventHandler(this.AlignRight);
			this.ResumeLayout(false);

        }

        #endregion

		private void AlignRight(object sender, EventArgs e) {
			using (Graphics g = CreateGraphics()) {
				WinUtil.FixButtons(g, new Button[] {
					BtnSearch
			    });
				
				// Both labels get the same width, at least 60 pixels, so the combo box and the
				// page links start at the same x position.
				int w = Math.Max(60, Math.Max(label1.PreferredWidth, label2.PreferredWidth));
				label1.Width = w;
	            label2.Width = w;
	            
	            cbxSearch.Left = label1.Right + 5;
	            linkList1.Left = label2.Right + 5;

	            WinUtil.FixLayout(g, cbxSearch, 4, BtnSearch);
			}
        }

		private void TextStart(object sender, EventArgs e) {
			// This only checks for non-empty text; CmdSearch still rejects queries shorter than 3
			// characters after trimming.
			BtnSearch.Enabled = (StringUtil.IsNotEmpty(cbxSearch.Text));

			UpdateSelection();
		}

		private void UpdateSelection() {
		}

		private void CmdSearch(object sender, EventArgs e) {
			string search = cbxSearch.Text;
			// For example, "ab " trims to "ab" with length 2, so the message is shown and no
			// loader starts.
			if (search.Trim().Length < 3) {
				MsgEmptySearch();
			} else {
				SetSearch(search);
				ClearThumbnails();
				// Only a new query resets the page to 1 and clears the page links; rerunning the
				// same query, as GoToLink does, keeps cur_image so that page is loaded.
				if (search != cur_search) {
					cur_image = 1;
					linkList1.Clear();
					cur_search = search;
					VisitedLinks.Instance.SetVisited(GetLink(cur_image));
				}

				// The old loader is cancelled and replaced here, so its later Finished call no
				// longer matches cur_loader and leaves the input disabled.
				lock (this) {
					StopLoader();
					EnableGui(false);
					cur_loader = new ThumbnailSearchLoader(this, cur_image, search);
					cur_loader.Finished += new ThumbnailLoader.FinishedDlg(Finished);
				}
			}
		}

		private void EnableGui(bool enabled) {
	    	cbxSearch.Enabled = enabled;
	    	BtnSearch.Enabled = enabled;
	    }

		private void StopLoader() {
			if (cur_loader != null) {
				// This only sets a flag; the loader must check Canceled itself to stop work.
				cur_loader.Canceled = true;
				cur_loader = null;
			}
		}
		
		private void Refresh2() {
			thumbnails.Refresh();
		}

		private void GoToLink(object arg) {
			// The link list hands back the page number boxed as an object.
			cur_image = (int)arg;
			VisitedLinks.Instance.SetVisited(GetLink(cur_image));
			CmdSearch(null, null);
		}

		private void ClearThumbnails() {
			thumbnails.ClearThumbnails();
			lblSearch.Visible = false;
		}
		
		private new void MsgEmptySearch() {
			Program.SetLanguage();
			MessageBox.Show(this,
				MSG["nntp.server.ZalraDorImageSearchForm.msgEmptySearch"],
				MSG["nntp.server.ZalraDorImageSearchForm.msgEmptySearchTitle"]);
			cbxSearch.Focus();
		}

		public override void CmdStartSearch() {
			CmdSearch(null, null);
		}

		public override void CmdSelected() {
			cbxSearch.Focus();
		}

		public override string GetSearchText() {
			return cbxSearch.Text;
		}
		
		public override void SetSearchText(string text) {
			cbxSearch.Text = text;
			cbxSearch.SelectAll();
		}

		private void CmdPrevious(object sender, EventArgs e) {
			if (cur_image > 0)
				GoToLink(cur_image - 1);
		}

		private void CmdNext(object sender, EventArgs e) {
			GoToLink(cur_image + 1);
		}
		
		public void OpenSearchImage(string text, bool startQuery) {
			cbxSearch.Text = text;
			if (startQuery) {
				CmdSearch(null, null);
			}
		}
		
		public Bookmark GetBookmark() {
			string search = cbxSearch.Text;
			if (StringUtil.IsEmpty(search)) return null;
			Bookmark ret = new Bookmark();
			ret.Name = search;
			// SelectItem parses this link back with ParseLink and accepts it only if IsSearchImage
			// holds.
			ret.Link = ZalraDorLink.NewSearchImageLink(search).ToString();
			ret.TargetType = BookmarkType.IMAGE_SEARCH;
			return ret;
		}

		private void OnEvent(object sender, EventArgs e) {
		}
		
		private void SelectItem() {
			SelectItem(false);
		}
		
		private void SelectItem(bool startSearch) {
			Bookmark book = (Bookmark)cbxSearch.SelectedItem;
			if (book != null) {
				ZalraDorLink link = ZalraDorLink.ParseLink(book.Link);
				if (link != null && link.IsSearchImage) {
					OpenSearchImage(link.SearchText, startSearch);
				}
			}
		}

		private void CmdSelected(object sender, EventArgs e) {
			// Sent when the user changes the selection
			BeginInvoke(new ThreadStart(SelectItem));
		}
		
		public void SetupPages(int currentPage, int num_pages, int totalCount) {
			// A count of 0 shows only the no-results label and hides the paging controls.
			if (totalCount == 0) {
				ShowNoResults();
			} else {
				lblSearch.Visible = false;
				cur_image = currentPage;
				linkList1.SetupPages(currentPage, num_pages, 8, new LinkListControl.LinkClickedHandler(GoToLink), GetLink(-1));
				label2.Visible = true;
				linkList1.Visible = true;
				linkList1.Refresh();
				thumbnails.Focus();
				
				imgBar.Visible = true;
				navButtons.Visible = true;
				
				// With currentPage 1 and num_pages 5, previous is disabled and next is enabled; on
				// page 5 it is the other way round.
				navButtons.SetPreviousEnabled(currentPage > 1);
				navButtons.SetNextEnabled(currentPage < num_pages);
				Invalidate();
			}
		}

		private void ShowNoResults() {
			linkList1.Visible = false;
			imgBar.Visible = false;
			navButtons.Visible = false;
			label2.Visible = false;
			lblSearch.Visible = true;
		}

		public void AddThumbnails(List<Thumbnail> thumbnails) {
			this.thumbnails.AddThumbnails(thumbnails);
			this.thumbnails.Refresh();
		}

		public Control GetControl() {
			return this;
		}
		
		private string GetLink(int image) {
			// With cur_search "cats" and image 3, the result ends in "?query=cats&page=3"; image
			// -1 leaves the page value empty.
			return ZalraDorLink.PROTOCOL + ZalraDorLink.TYPE_SEARCH + "?query=" + cur_search + "&page=" + (image == -1 ? "" : image.ToString());
		}
		
		#region Async
		
		private void Finished(ThumbnailLoader loader, bool canceled) {
			// Finished may arrive off the UI thread; the disposal check avoids marshalling onto a
			// destroyed control, and the comparison ignores loaders that have been replaced.
			if (!IsDisposed) {
				ThreadUtilWindows.RunInMainThreadWait(this, delegate {
					if (cur_loader == loader) {
		    			EnableGui(true);
		    		}
				});
			}
		}
		
		#endregion
	}
}
