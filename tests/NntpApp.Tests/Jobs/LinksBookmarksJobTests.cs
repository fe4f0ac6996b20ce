using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 9, links and bookmarks: the open tab of a newsgroup is bookmarked through the add form
	/// and shows in the bookmark menu; its link typed into the open-link form opens that
	/// newsgroup's tab again.
	/// </summary>
	public class LinksBookmarksJobTests
	{
		[Fact]
		public void BookmarkedGroupReopensFromItsLink()
		{
			Exception error = null;
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				try {
					JobsWindow.Open(delegate { AppCommandsWindows.Instance.OpenNewsgroup(BackendServers.Group); });
					Bookmark bookmark = AppCommandsWindows.Instance.GetCurrentBookmark();
					string link = bookmark.Link;
					Assert.Equal("zalrador:?n=" + BackendServers.Group, link);

					OnNextForm<NntpApp.bookmark.BookmarkAddForm>(delegate(Form f) { Field<TextBox>(f, "textBoxName").Text = "test group"; Field<Button>(f, "buttonOK").PerformClick(); });
					AppCommandsWindows.Instance.AddBookmark(main, bookmark);
					Assert.Contains(bookmark, BookmarkList.Instance.GetList());
					Assert.Equal("test group", bookmark.Name);
					ToolStripMenuItem menu = (ToolStripMenuItem)main.mainMenu.Items["miBookmark"];
					Assert.Contains(menu.DropDownItems.OfType<NntpApp.bookmark.BookmarkMenuItem>(), i => i.Bookmark == bookmark);

					AppCommandsWindows.Instance.CloseCurrentTab();
					Assert.Null(AppCommandsWindows.Instance.GetCurrentBookmark());
					OnNextForm<NntpApp.forms.OpenLinkForm>(delegate(Form f) { Field<TextBox>(f, "textBoxLink").Text = link; Field<Button>(f, "buttonOK").PerformClick(); });
					AppCommandsWindows.Instance.OpenLink();
					Assert.Equal(link, AppCommandsWindows.Instance.GetCurrentBookmark().Link);
				} catch (Exception e) {
					error = e;
				}
			});
			if (error != null) throw error;
		}

		/// <summary>Acts on the next screen of type T that shows (a modal dialog) from within its message loop.</summary>
		private static void OnNextForm<T>(Action<Form> act) where T : Form
		{
			Timer t = new Timer();
			t.Interval = 100;
			t.Tick += delegate {
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null) return;
				t.Stop();
				act(form);
			};
			t.Start();
		}

		private static T Field<T>(object o, string name) where T : class
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}
	}
}
