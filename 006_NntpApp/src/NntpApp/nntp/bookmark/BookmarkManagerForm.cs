/*
 * Shows the shared bookmark list in a table with an icon column and a name column. A toolbar and a
 * context menu open, delete, rename and copy the selected bookmarks. The constructor subscribes to
 * the BookmarkList change event and loads the current list, and every change notification reloads
 * the table. The context menu handlers forward to the toolbar handlers, and the selection count
 * decides which toolbar buttons are enabled. Closing the form disposes it, which removes the
 * subscription and clears the static Instance.
 */
namespace NntpApp.nntp.bookmark
{

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.controls;
using NntpApp.forms;
using NntpApp.util;


public class BookmarkManagerForm : Form
{
	static XResource res = new XResource("nntp.bookmark.BookmarkManagerForm");
	/// <summary>
	/// Set by the constructor and cleared in Dispose.
	/// </summary>
	public static BookmarkManagerForm Instance = null;

	private TableBookmark table;
	private ContextMenu bookmarkContextMenu;
	private MenuItem openMenu;
	private MenuItem deleteMenu;
	private MenuItem renameMenu;
	private MenuItem menuItem1;
	private IContainer components = null;
	private XToolbar toolbar;

	private XToolbarItem openMenuItem;
	private XToolbarItem deleteMenuItem;
	private XToolbarItem renameMenuItem;
	private XToolbarItem copyMenuItem;
	/// <summary>
	/// Cache filled lazily by GetLink so that each bookmark's link string is parsed once.
	/// </summary>
	private Map<Bookmark, nntp.ZalraDorLink> linkMap = new Map<Bookmark, nntp.ZalraDorLink>();
	private BookmarkList.BookmarksChangedHandler bookmarksChangedHandler;

	public BookmarkManagerForm()
		{
		Instance = this;
		InitializeComponent();
		
		Icon = ZalraDor.Instance.Icon;

		bookmarksChangedHandler = new BookmarkList.BookmarksChangedHandler(List_BookmarksChanged);
		// The delegate is kept in a field so Dispose can unsubscribe this same instance. Without
		// that, the long-lived list would keep calling into a disposed form.
		BookmarkList.Instance.BookmarksChanged += bookmarksChangedHandler;
		table.Items = BookmarkList.Instance.GetList();

		Text = res["Text"];
		openMenu.Text = res["OpenMenu"];
		deleteMenu.Text = res["DeleteMenu"];
		renameMenu.Text = res["RenameMenu"];
		menuItem1.Text = res["CopyMenu"];

		// Both calls use the table and toolbar created by InitializeComponent above, so they must
		// run after it.
		InitTable();
		InitToolbar();
		
		WinUtil.InitColors(this);
		}

	void InitTable()
		{
		Table<Bookmark>.Column iconCol = table.AddColumn("icon", "", 20);
		iconCol.AddImage(new Table<Bookmark>.GetImage(GetImage), 20);
		iconCol.CanSort = false;
		iconCol.CanResize = false;
		iconCol.CanMove = false;

		Table<Bookmark>.Column nameCol = table.AddColumn("name", "Name", 300);
		nameCol.AddText(new Table<Bookmark>.GetText(GetText));
		nameCol.CanSort = false;

		table.Localize(res);
		table.LoadConfig("BookmarkManagerForm.table");
		}

	Image GetImage(Bookmark d)
		{
		return Images.Get(BookmarkUtil.GetIcon(d));
		}

	string GetText(Bookmark d)
		{
		return d.Name;
		}

	ZalraDorLink GetLink(Bookmark d)
		{
		lock (this)
			{
			// A missing entry is treated as null. On the first request the code parses d.Link and
			// stores the result, and later calls return the stored object. The lock keeps the
			// check and the store together.
			ZalraDorLink link = linkMap[d];
			if (link != null)
				return link;

			link = ZalraDorLink.ParseLink(d.Link);
			linkMap[d] = link;
			return link;
			}
		}

	protected override void Dispose( bool disposing )
		{
		if (disposing)
			{
			BookmarkList.Instance.BookmarksChanged -= bookmarksChangedHandler;
			Instance = null;
			if (components != null)
				{
				components.Dispose();
				}
			}
		base.Dispose( disposing );
		}

	void InitializeComponent()
		{
			this.table = new NntpApp.controls.TableBookmark();
			this.bookmarkContextMenu = new System.Windows.Forms.ContextMenu();
			this.openMenu = new System.Windows.Forms.MenuItem();
			this.deleteMenu = new System.Windows.Forms.MenuItem();
			this.renameMenu = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.toolbar = new NntpApp.controls.XToolbar();
			this.SuspendLayout();
			// 
			// table
			// 
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.ContextMenu = this.bookmarkContextMenu;
			this.table.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(0, 36);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.table.Size = new System.Drawing.Size(626, 435);
			this.table.TabIndex = 0;
			this.table.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.bookmark.Bookmark>.SelectionChangedHandler(this.BookmarksTable_SelectionChanged);
			this.table.KeyDown += new System.Windows.Forms.KeyEventHandler(this.BookmarkManagerForm_KeyDown);
			this.table.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.bookmark.Bookmark>.ClickItemHandler(this.BookmarksTable_DoubleClickItem);
			// 
			// bookmarkContextMenu
			// 
			this.bookmarkContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																this.openMenu,
																this.deleteMenu,
																this.renameMenu,
																this.menuItem1});
			// 
			// openMenu
			// 
			this.openMenu.Index = 0;
			this.openMenu.Text = "Open";
			this.openMenu.Click += new System.EventHandler(this.OpenBookmark_Click);
			// 
			// deleteMenu
			// 
			this.deleteMenu.Index = 1;
			this.deleteMenu.Shortcut = System.Windows.Forms.Shortcut.Del;
			this.deleteMenu.Text = "Delete";
			this.deleteMenu.Click += new System.EventHandler(this.DeleteBookmarkMenuItem_Click);
			// 
			// renameMenu
			// 
			this.renameMenu.Index = 2;
			this.renameMenu.Text = "Rename";
			this.renameMenu.Click += new System.EventHandler(this.RenameBookmark_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 3;
			this.menuItem1.Text = "Copy to clipboard";
			this.menuItem1.Click += new System.EventHandler(this.CopyToClipboardMenuItem_Click);
			// 
			// toolbar
			// 
			this.toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.toolbar.BackColor = System.Drawing.SystemColors.Control;
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.toolbar.ItemSpacing = 10;
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.MarginBottom = 5;
			this.toolbar.MarginLeft = 10;
			this.toolbar.MarginRight = 10;
			this.toolbar.MarginTop = 5;
			this.toolbar.Name = "_toolbar";
			this.toolbar.Size = new System.Drawing.Size(626, 36);
			this.toolbar.TabIndex = 1;
			// 
			// BookmarkManagerForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(626, 473);
			this.Controls.Add(this.toolbar);
			this.Controls.Add(this.table);
			this.Name = "BookmarkManagerForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Bookmarks";
			this.Closed += new System.EventHandler(this.BookmarkManagerForm_Closed);
			this.ResumeLayout(false);

		}

	void InitToolbar()
		{
		openMenuItem = toolbar.AddItem(res["OpenMenuItem"], Images.Bookmark, new System.EventHandler(Open_Clicked));
		openMenuItem.Enabled = false;

		deleteMenuItem = toolbar.AddItem(res["DeleteMenuItem"], Images.Delete, new System.EventHandler(DeleteBookmark_Clicked));
		deleteMenuItem.Enabled = false;

		renameMenuItem = toolbar.AddItem(res["ChangeMenuItem"], Images.Rename, new System.EventHandler(RenameBookmark_Clicked));
		renameMenuItem.Enabled = false;

		copyMenuItem = toolbar.AddItem(res["CopyMenuItem"], Images.Copy, new System.EventHandler(CopyToClipboardMenuItem_Clicked));
		copyMenuItem.Enabled = false;

		GraphicsUtil.InitDefaultToolbar(toolbar);
		}

	void BookmarkManagerForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		if (e.KeyCode == Keys.Escape)
			Close();
		}

	void BookmarkManagerForm_Closed(object sender, System.EventArgs e)
		{
		// Disposing on close unsubscribes from the list and nulls Instance, so a closed form is
		// never reused.
		Dispose();
		}

	void BookmarksTable_SelectionChanged(System.Collections.Generic.List<Bookmark> selectedItems)
		{
		int num = selectedItems.Count;
		// Open and rename act on one bookmark, while copy and delete accept many. For example,
		// with three rows selected only copy and delete are enabled.
		openMenuItem.Enabled = num == 1;
		renameMenuItem.Enabled = num == 1;
		copyMenuItem.Enabled = num >= 1;
		deleteMenuItem.Enabled = num >= 1;
		// Forces the toolbar to repaint so the new enabled states show.
		toolbar.Invalidate();
		}

	Bookmark GetSelectedBookmark()
		{
		return table.GetSelectedItem();
		}

	System.Collections.Generic.List<Bookmark> GetSelectedBookmarks()
		{
		return table.GetSelectedItems();
		}

	void RenameBookmark_Clicked(object sender, System.EventArgs e)
		{
		Bookmark bookmark = GetSelectedBookmark();
		if (bookmark == null)
			return;

		nntp.AppCommandsWindows.Instance.RenameBookmark(this, bookmark);
		}

	void CopyToClipboardMenuItem_Clicked(object sender, System.EventArgs e)
		{
		try
			{
			System.Collections.Generic.List<Bookmark> bookmarks = GetSelectedBookmarks();
			// With no selection the clipboard is set to an empty string. With one bookmark only
			// its link is copied. With more, each bookmark becomes a line of name, tab and link,
			// for example "A\tlinkA\nB\tlinkB\n".
			if (bookmarks.Count == 0)
				{
				WinUtil.SetClipboard("");
				}
			else if (bookmarks.Count == 1)
				{
				WinUtil.SetClipboard(bookmarks[0].Link);
				}
			else if (bookmarks.Count > 1)
				{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				foreach (Bookmark bookmark in bookmarks)
					{
					sb.Append(bookmark.Name + "\t" + bookmark.Link + "\n");
					}
				WinUtil.SetClipboard(sb.ToString());
				}
			}
		catch (System.Exception x)
			{
			// Any exception is logged and swallowed, so a failed copy shows nothing to the user.
			nntp.AppLog.Log(x);
			}
		}

	private void Open_Clicked(object sender, System.EventArgs e)
		{
		OpenBookmark(GetSelectedBookmark());
		}

	private void OpenBookmark(Bookmark bookmark)
		{
		if (bookmark == null)
			return;
		
		// The main window is brought forward before the link is opened with this form as owner.
		ZalraDor.Instance.BringToFront();
		ZalradorLinkUtil.OpenLink(this, bookmark.Link, false, bookmark.Garnefen);
		}

	private void DeleteBookmark_Clicked(object sender, System.EventArgs e)
		{
		System.Collections.Generic.List<Bookmark> bookmarks = GetSelectedBookmarks();
		// The empty check short-circuits before any dialog is shown. Nothing is removed unless the
		// user answers Yes.
		if (bookmarks.Count == 0 || !ConfirmDeleteSelectedBookmarks(bookmarks))
			return;

		foreach (Bookmark bookmark in bookmarks)
			{
			// Each removal can raise BookmarksChanged, which reloads table.Items through
			// List_BookmarksChanged.
			BookmarkList.Instance.RemoveBookmark(bookmark);
			}

		// The removed bookmarks can no longer be selected, so the selection is cleared before
		// repainting.
		table.SetNoSelection();
		table.Refresh();
		}

	private bool ConfirmDeleteSelectedBookmarks(System.Collections.Generic.List<Bookmark> bookmarks)
		{
		if (bookmarks.Count == 0)
			return false;

		if (bookmarks.Count == 1)
			{
			// One bookmark puts its name in the message, and several put their count in it. Yes is
			// the default button in both cases.
			return MessageBox.Show(this, string.Format(res["MsgAskConfirmDelete"], bookmarks[0].Name),
								res["MsgAskConfirmDeleteCaption"], MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)
				== DialogResult.Yes;
			}
		else
			{
			return MessageBox.Show(this, string.Format(res["MsgAskConfirmDeleteMultiple"], bookmarks.Count),
								res["MsgAskConfirmDeleteCaptionMultiple"], MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1)
				== DialogResult.Yes;
			}
		}

	void List_BookmarksChanged()
		{
		// The reload goes through RunInMainThreadWait, so the table is only touched by that helper
		// even when the list raises the event from elsewhere.
		ThreadUtilWindows.RunInMainThreadWait(this, new System.Threading.ThreadStart(delegate()
			{
			table.Items = BookmarkList.Instance.GetList();
			table.Refresh();
			}));
		}

	/// <summary>
	/// The context menu handlers forward to the toolbar handlers so both paths behave the same.
	/// </summary>
	void OpenBookmark_Click(object sender, System.EventArgs e)
		{
		Open_Clicked(sender, e);
		}

	void DeleteBookmarkMenuItem_Click(object sender, System.EventArgs e)
		{
		DeleteBookmark_Clicked(sender, e);
		}
	void RenameBookmark_Click(object sender, System.EventArgs e)
		{
		RenameBookmark_Clicked(sender, e);
		}
	void CopyToClipboardMenuItem_Click(object sender, System.EventArgs e)
		{
		CopyToClipboardMenuItem_Clicked(sender, e);
		}
	void BookmarksTable_DoubleClickItem(Bookmark item, int row, string col)
		{
		// Opens the double-clicked item directly rather than going through the current selection.
		OpenBookmark(item);
		}
	}
}
