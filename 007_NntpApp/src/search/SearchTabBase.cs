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
}
}
