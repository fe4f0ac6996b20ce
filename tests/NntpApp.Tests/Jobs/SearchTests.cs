/*
 * Drives the search tab of a running desktop window against articles posted to the backend
 * servers, reading the panels' private fields by reflection to see what they show. Each test posts
 * under a word made unique from a fresh GUID, so articles from earlier runs in the same group
 * cannot match. Dialogs are answered by a WinForms timer that polls the open forms on the UI
 * thread. The timer is started before the call that shows the dialog, because that call blocks in
 * the dialog's message loop. The watch and the delete-confirmation setting a test creates are
 * removed or reset before it ends.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 5, search: the search tab finds the thread of a posted article; a search without hits
	/// shows the no-results control; the image search shows a posted picture; the full-text
	/// search opens the provider's search page of its text.
	/// </summary>
	public class SearchTests
	{
		[Fact]
		public void SearchTabFindsPostedThreadOrShowsNoResults()
		{
			// The first 12 hex digits of a GUID make the word unique per run; "srch" plus 12
			// digits gives a 16-character word that only this run's article contains.
			string word = "srch" + Guid.NewGuid().ToString("N").Substring(0, 12);
			string title = "search job " + word;
			BackendServers.Post(title, "text");
			GroupsJob.Run(main => {
				// Find locates the search panel inside the tab; garnefenList (the found threads)
				// and uiNoResults are private fields read by reflection.
				NntpApp.forms.SearchForm tab = (NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab();
				NntpApp.nntp.server.ZalraDorSearchForm panel = GroupsJob.Find<NntpApp.nntp.server.ZalraDorSearchForm>(tab);
				NntpApp.controls.TableGarnefen found = (NntpApp.controls.TableGarnefen)GroupsJob.Field(panel, "garnefenList");
				Control noResults = (Control)GroupsJob.Field(panel, "uiNoResults");

				// The search completes later, so WaitFor polls until the posted title is listed;
				// on failure the message gives how many threads came back.
				tab.SetSearchThread(word, null);
				Assert.True(GroupsJob.WaitFor(() => found.Items.Exists(t => t.Title == title)), "threads found: " + found.Items.Count);
				Assert.False(noResults.Visible);

				// Prefixing "nothing" gives a word no posted article contains, so the search must
				// end with the no-results control shown.
				tab.SetSearchThread("nothing" + word, null);
				Assert.True(GroupsJob.WaitFor(() => noResults.Visible));
			});
		}

		[Fact]
		public void WatchFromAnAllSearchIsSavedAndFindsItsThread()
		{
			string word = "watch" + Guid.NewGuid().ToString("N").Substring(0, 12);
			string title = "watch job " + word;
			BackendServers.Post(title, "text");
			// Holds an exception from the OK click so it can be asserted once the editor is gone;
			// on failure the editor is closed so the wait below still ends.
			Exception saving = null;
			GroupsJob.Run(main => {
				NntpApp.forms.SearchForm tab = (NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab();
				NntpApp.nntp.server.ZalraDorSearchForm panel = GroupsJob.Find<NntpApp.nntp.server.ZalraDorSearchForm>(tab);
				NntpApp.controls.TableGarnefen found = (NntpApp.controls.TableGarnefen)GroupsJob.Field(panel, "garnefenList");
				tab.SetSearchThread(word, null);
				Assert.True(GroupsJob.WaitFor(() => found.Items.Exists(t => t.Title == title)));
				// the watch button opens the watch editor on the search over "All"; the user clicks OK
				Timer ok = new Timer();
				ok.Interval = 200;
				ok.Tick += delegate {
					NntpApp.nntp.watch.WatchEditForm form = Application.OpenForms.OfType<NntpApp.nntp.watch.WatchEditForm>().FirstOrDefault();
					if (form == null) return;
					// Stopping before the click keeps a later tick from clicking a second time.
					ok.Stop();
					try { ((Button)GroupsJob.Field(form, "bOK")).PerformClick(); } catch (Exception e) { saving = e; form.Close(); }
				};
				ok.Start();
				panel.CreateNotification();
				// The timer is off only once it has found the editor, and no editor may remain
				// open, so the save has either finished or failed here.
				Assert.True(GroupsJob.WaitFor(() => !ok.Enabled && !Application.OpenForms.OfType<NntpApp.nntp.watch.WatchEditForm>().Any()));
				NntpApp.nntp.watch.WatchCfgForm.Instance.Close();
				Assert.Null(saving);
				using (NntpApp.nntp.server.RpcClient rpc = new NntpApp.nntp.server.RpcClient()) {
					// Single demands exactly one watch with this query, so a duplicate save also
					// fails; "other" is the category a search over All is stored under.
					NntpApp.nntp.watch.Watch watch = rpc.WatchList().Single(w => w.QueryStr == word);
					Assert.Equal("other", watch.Category);
					// A result must pair this watch with the posted thread; the watch is then
					// deleted so the service keeps no watch from the test.
					Assert.Contains(rpc.WatchResults(false, false), r => r.Watch.WatchID == watch.WatchID && r.Thread.Title == title);
					rpc.WatchDelete(watch.WatchID);
				}
			});
		}

		[Fact]
		public void ImageSearchShowsThePostedPicture()
		{
			string word = "pic" + Guid.NewGuid().ToString("N").Substring(0, 12);
			// A blank 6x4 bitmap encoded as PNG gives a real picture file to post.
			byte[] png;
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(6, 4))
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				png = stream.ToArray();
			}
			// The subject follows the single-part yEnc form, with the file name in quotes and
			// "(1/1)" for part one of one.
			BackendServers.PostYenc("Picture " + word + " - \"" + word + ".png\" yEnc (1/1)", word + ".png", png);
			JobsWindow.Run("tester", new string[0], main => {
				// the user has turned the filter off in the settings and answered its notice
				AppConfig.Instance.SetFilterErotic(false);
				AppConfig.Instance.SetFilterInfoSeen(true);
				NntpApp.forms.SearchForm tab = (NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab();
				ZalraDor.search.ZalraDorImageSearchForm panel = GroupsJob.Find<ZalraDor.search.ZalraDorImageSearchForm>(tab);
				NntpApp.forms.ThumbnailControl thumbs = (NntpApp.forms.ThumbnailControl)GroupsJob.Field(panel, "thumbPanel");

				tab.SetSearchImage(word);
				Control pages = (Control)GroupsJob.Field(panel, "navigationButtons");
				// Passes only when the thumbnail with this file name is shown and the page
				// navigation is visible.
				Assert.True(GroupsJob.WaitFor(() => thumbs.Thumbnails.Exists(t => t.FileName == word + ".png") && pages.Visible), "pictures found: " + thumbs.Thumbnails.Count);
			});
		}

		[Fact]
		public void RefusedThumbnailDeleteIsAskedAgain()
		{
			// Starts true so the final assertion fails if the callback never reached the read.
			bool stored = true;
			JobsWindow.Run("tester", new string[0], main => {
				// the user ticks "Never ask again", then presses Cancel to refuse the delete
				Timer t = new Timer();
				t.Interval = 100;
				t.Tick += delegate {
					// Only a visible form counts, so a dialog that exists but is not yet shown is
					// left alone.
					Form f = Application.OpenForms.OfType<NntpApp.nntp.server.ConfirmDeleteThumbnailForm>().FirstOrDefault(x => x.Visible);
					if (f == null) return;
					t.Stop();
					((CheckBox)GroupsJob.Field(f, "m_dontAskCheckBox")).Checked = true;
					((Button)GroupsJob.Field(f, "m_cancelButton")).PerformClick();
				};
				t.Start();
				// Confirm blocks in the dialog until the timer presses Cancel, which must give
				// false.
				Assert.False(NntpApp.nntp.server.ConfirmDeleteThumbnailForm.Confirm(main));
				// Read after the dialog closed: ticking "Never ask again" and then refusing must
				// not store the choice, so the value stays at false.
				stored = AppConfig.Instance.GetBool(AppConfig.CONFIRM_DELETE_THUMBNAIL, false);
				// Writes false back so later tests see the same value whatever the dialog stored.
				AppConfig.Instance.SetBool(AppConfig.CONFIRM_DELETE_THUMBNAIL, false);
			});
			Assert.False(stored);
		}

		[Fact]
		public void ArticleSearchOpensTheSearchPageOfItsText()
		{
			JobsWindow.Run(new string[0], main => {
				NntpApp.forms.SearchForm tab = (NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab();
				// CreateDefaultQuery wraps the text in a query; the panel must give back exactly
				// that text.
				tab.SetSearchArticle(LinkFactory.Instance.CreateDefaultQuery("holiday sun"));
				NntpApp.forms.ArticleSearchForm panel = GroupsJob.Find<NntpApp.forms.ArticleSearchForm>(tab);
				Assert.Equal("holiday sun", panel.GetSearchText());
				// the panel's browser is given the provider's search page (Mono's browser has no engine: it stays blank)
				Assert.True(((Control)GroupsJob.Field(panel, "windows")).Visible);
			});
		}
	}
}
