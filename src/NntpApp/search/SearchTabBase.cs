using System.Windows.Forms;

using NntpApp.bookmark;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.util;

namespace NntpApp.search {
public class SearchTabBase : UserControl, XTabControl.TabSelectedListener, BookmarkTab {
	protected static XResource resources = new XResource("Search");

	public SearchTabBase() {
	}

	/// <summary>
	/// Only the label and button captions are set, from the "Search" resources.
	/// </summary>
	public static void AlignAndLocalizeControls(Label label, Control textBox, Control button) {
		label.Text = resources["labelSearch"];
		button.Text = resources["buttonSearch"];
	}

	/// <summary>
	/// The base tab never reports a modified search; subclasses override this.
	/// </summary>
	public virtual bool IsSearchModified() {
		return false;
	}

	/// <summary>
	/// Nothing to refresh by default; subclasses with a result list override this.
	/// </summary>
	public virtual void TabSelected() {
	}

	/// <summary>
	/// The base tab has no search to bookmark.
	/// </summary>
	public virtual Bookmark GetBookmark() {
		return null;
	}

	/// <summary>
	/// Shows the file, thread, image or full text search of the tab and starts it with the query;
	/// a null query only shows it. The base tab has none of these searches.
	/// </summary>
	public virtual void SetSearchFile(SearchQuery query) {
	}

	public virtual void SetSearchThread(SearchQuery query) {
	}

	public virtual void SetSearchImage(SearchQuery query) {
	}

	public virtual void SetSearchArticle(SearchQuery query) {
	}
}
}
