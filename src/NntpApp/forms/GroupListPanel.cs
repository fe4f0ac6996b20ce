/*
 * Lists the outcomes that exit_shouldAutoZap picks for a selected category; exit_onSelectCategory
 * hides the content view on both SHOW_ modes and opens the category otherwise.
 */
using System.Windows.Forms;

using NntpApp;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.forms {
	public partial class GroupListPanel : System.Windows.Forms.UserControl, NntpApp.bookmark.BookmarkTab
	, MouseXButtonListener, XTabControl.TabSelectedListener {

		/* show category content in subwindow */
		private enum AutoZapMode {
			/// <summary>
			/// Chosen when a custom category holds fewer than two groups.
			/// </summary>
			SHOW_FIRST_GROUP,
			OPEN_GROUP,
			OPEN_GROUP_WITH_SUBGROUPS,
			SHOW_FIRST_SUBCATEGORY,
			/// <summary>
			/// Chosen for every SystemCategory, before any groups are counted.
			/// </summary>
			OPEN_SYSTEM_CATEGORY
		};
	}
}
