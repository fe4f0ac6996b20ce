/*
 * UI tests for uploads. Each test runs inside a main window started by JobsWindow.Run or
 * GroupsJob.Run. It drives the new upload wizard, the upload tab's panels, the admin panel and the
 * website suggestion and wish list forms. Private fields and handlers are reached by reflection
 * through Field and Call. WaitFor pumps the window's messages until a condition holds or 60
 * seconds pass. Modal dialogs are answered by OnDialog, which has to be armed before the click
 * that opens them. Titles and links carry a fresh Guid so that uploads left by earlier runs on the
 * service are not matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.upload;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 11, uploads: an upload admin's account fills in the new upload wizard (title and
	/// link, newsgroup, description), finishes it, and finds the upload under "my uploads" of the
	/// upload tab opened by its link.
	/// </summary>
	public class UploadTests
	{
		/// <summary>
		/// An exception inside the window callback is caught into error and rethrown only after Run
		/// returns, through ExceptionDispatchInfo, which keeps its original stack trace.
		/// </summary>
		[Fact]
		public void NewUploadShowsInMyUploads()
		{
			Exception error = null;
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				try {
					// the rights an upload admin's account has and a chat nickname
					AppConfig.Instance.Set(AppConfig.KeyAccountMode, "upload,freezoneadmin");
					Program.SetAdminPermissions(AppConfig.Instance.GetMode());
					// The nickname gets eight hex digits of a new Guid, so each run uses a name of
					// its own.
					NntpApp.nntp.chat.ChatUtil.SetNickname("uploader" + Guid.NewGuid().ToString("N").Substring(0, 8));
					string title = "upload " + Guid.NewGuid().ToString("N");
					// the test group in the list of all groups, as the group list job leaves it
					if (!NewsgroupList.AllGroups.Contains(BackendServers.Group))
						NewsgroupList.AllGroups.Add(new Newsgroup(BackendServers.Group));

					// A null first argument makes this a new upload rather than an edited one; the
					// title and link are given as the wizard's starting values.
					ZalraDor.upload.NewUploadForm wizard = new ZalraDor.upload.NewUploadForm(null, title, "http://hoster.example/files/1/x.rar", false);
					wizard.Show();
					Button next = Field<Button>(wizard, "nextButton"), finish = Field<Button>(wizard, "finishButton");
					// Next is awaited instead of checked at once, so the first page has up to 60
					// seconds to enable it.
					Assert.True(WaitFor(() => next.Enabled));
					next.PerformClick();
					// currentPanel is read again after the click because it now holds the second
					// page, with the category and group tables.
					Control panel2 = Field<Control>(wizard, "currentPanel");
					NntpApp.controls.TableNewsgroupFilter categories = Field<NntpApp.controls.TableNewsgroupFilter>(panel2, "categories");
					NntpApp.controls.TableNewsgroup groups = Field<NntpApp.controls.TableNewsgroup>(panel2, "groups");
					// a category, and the group searched by name (an upload admin searches all groups)
					categories.SetSelectedIndex(0);
					// SetSelectedIndex is followed by a direct call of the page's private handler
					// with the selected items, so that the page reacts as it would to a click.
					Call(panel2, "categories_SelectionChanged", categories.GetSelectedItems());
					Field<Control>(panel2, "search").Text = BackendServers.Group;
					// The search text is set on the control, and FilterChanged is then invoked so
					// the group table is filtered by it.
					Call(panel2, "FilterChanged");
					Assert.True(groups.Items.Exists(g => g.Name == BackendServers.Group));
					groups.SetSelectedIndex(groups.Items.FindIndex(g => g.Name == BackendServers.Group));
					Call(panel2, "groups_SelectionChanged", groups.GetSelectedItems());
					// Next is checked right away here, with no wait: choosing the group is
					// expected to enable it in the same step.
					Assert.True(next.Enabled);
					next.PerformClick();
					Assert.True(WaitFor(() => finish.Enabled));
					finish.PerformClick();
					// The wizard counts as finished when it is either disposed or hidden, and its
					// DialogResult must then be OK.
					Assert.True(WaitFor(() => wizard.IsDisposed || !wizard.Visible));
					Assert.Equal(DialogResult.OK, wizard.DialogResult);

					// Opening the upload link through JobsWindow.Open is expected to create the
					// upload tab, so UploadTab.Instance is no longer null afterwards.
					JobsWindow.Open(delegate { ZalradorLinkUtil.OpenLink(main, "zalrador:?v=upload", false); });
					Assert.NotNull(UploadTab.Instance);
					UploadTab.Instance.ShowMyUploads();
					// The table is nested: it is a field of the panelMy control, which is itself a
					// field of the tab.
					NntpApp.controls.Table<Upload> mine = Field<NntpApp.controls.Table<Upload>>(Field<Control>(UploadTab.Instance, "panelMy"), "tableUploads");
					// The list fills in later, so the new title is polled for with WaitFor.
					Assert.True(WaitFor(() => mine.Items.Exists(u => u.Title == title)));
					// the column that shows each upload's category is headed so
					Assert.Equal("Category", mine.GetColumns().Find(c => c.Name == "articles").Caption);
				} catch (Exception e) {
					error = e;
				}
			});
			// This rethrows the stored failure outside the window, so the test fails with the
			// original exception.
			if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
		}

		[Fact]
		public void WizardTakesLinksOfAcceptedWebsitesOnly()
		{
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				SetMode("upload");
				ZalraDor.upload.NewUploadForm wizard = new ZalraDor.upload.NewUploadForm(null, "upload " + Guid.NewGuid().ToString("N"), "http://elsewhere.example/files/x.rar", false);
				wizard.Show();
				try {
					Control panel1 = Field<Control>(wizard, "currentPanel");
					// the accepted websites of the service, listed for the user
					NntpApp.controls.TableUploadWebsite websites = Field<NntpApp.controls.TableUploadWebsite>(panel1, "websitesTable");
					// The accepted websites load later; hoster.example is the site the other
					// tests' links point to.
					Assert.True(WaitFor(() => websites.Items.Exists(w => w.Link == "http://hoster.example/")));
					Button next = Field<Button>(wizard, "nextButton");
					// a link of another website is refused with a warning, and the wizard stays
					Assert.Contains("MessageBoxForm", JobsWindow.Open(() => next.PerformClick()));
					// Assert.Same shows that the wizard is still on its first page after the
					// refusal.
					Assert.Same(panel1, Field<Control>(wizard, "currentPanel"));
					Field<TextBox>(panel1, "linksTextBox").Text = "http://www.hoster.example/files/2/y.rar";
					next.PerformClick();
					Assert.NotSame(panel1, Field<Control>(wizard, "currentPanel"));
				} finally {
					// Closing the wizard in finally keeps it from staying open when an assertion
					// fails.
					wizard.Close();
				}
			});
		}

		[Fact]
		public void WizardListsTheGroupsOfTheChosenCategory()
		{
			// the group list as the service gives it: the test group in the video category
			GroupsJob.Run(delegate(ZalraDor.forms.ZalraDorForm main) {
				SetMode("upload");
				ZalraDor.upload.NewUploadForm wizard = new ZalraDor.upload.NewUploadForm(null, "upload " + Guid.NewGuid().ToString("N"), "http://hoster.example/files/1/x.rar", false);
				wizard.Show();
				try {
					Button next = Field<Button>(wizard, "nextButton");
					Assert.True(WaitFor(() => next.Enabled));
					next.PerformClick();
					Control panel2 = Field<Control>(wizard, "currentPanel");
					NntpApp.controls.TableNewsgroupFilter categories = Field<NntpApp.controls.TableNewsgroupFilter>(panel2, "categories");
					// The category is found by its BinaryVideo preset rather than by position, and
					// each item is cast to NewsgroupFilterCategory to read it.
					categories.SetSelectedIndex(categories.Items.FindIndex(f => ((NewsgroupFilterCategory)f).Category == NntpApp.nntp.server.PresetGroupCategory.BinaryVideo));
					Call(panel2, "categories_SelectionChanged", categories.GetSelectedItems());
					Assert.Contains(Field<NntpApp.controls.TableNewsgroup>(panel2, "groups").Items, g => g.Name == BackendServers.Group);
				} finally {
					wizard.Close();
				}
			});
		}

		[Fact]
		public void WizardSelectsTheCategoryAndGroupOfTheEditedAndOfTheLastUpload()
		{
			// The loop runs twice, first with the edited upload and then with null, and both
			// passes expect the same category and group.
			GroupsJob.Run(delegate(ZalraDor.forms.ZalraDorForm main) {
				SetMode("upload");
				Upload edited = new Upload();
				edited.CategoryID = NntpApp.nntp.server.PresetGroupCategory.BinaryVideo.ID;
				edited.Newsgroup = BackendServers.Group;
				// an upload edited, then a new upload, which starts from the choice kept in the first
				foreach (Upload upload in new Upload[] { edited, null }) {
					ZalraDor.upload.NewUploadForm wizard = new ZalraDor.upload.NewUploadForm(upload, "upload " + Guid.NewGuid().ToString("N"), "http://hoster.example/files/1/x.rar", false);
					wizard.Show();
					try {
						Button next = Field<Button>(wizard, "nextButton");
						Assert.True(WaitFor(() => next.Enabled));
						next.PerformClick();
						Control panel2 = Field<Control>(wizard, "currentPanel");
						NntpApp.controls.TableNewsgroupFilter categories = Field<NntpApp.controls.TableNewsgroupFilter>(panel2, "categories");
						NntpApp.controls.TableNewsgroup groups = Field<NntpApp.controls.TableNewsgroup>(panel2, "groups");
						// The null-conditional gives null when nothing is selected, so the
						// comparison fails instead of throwing.
						Assert.Equal(edited.CategoryID, ((NewsgroupFilterCategory)categories.GetSelectedItem())?.CategoryID);
						Assert.Equal(BackendServers.Group, groups.GetSelectedItem()?.Name);
						// the user keeps them: a click on the category, then on the group
						Call(panel2, "categories_SelectionChanged", categories.GetSelectedItems());
						groups.SetSelectedIndex(groups.Items.FindIndex(g => g.Name == BackendServers.Group));
						Call(panel2, "groups_SelectionChanged", groups.GetSelectedItems());
					} finally {
						wizard.Close();
					}
				}
			});
		}

		[Fact]
		public void EditLinksGivesTheUploadItsLinks()
		{
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				SetMode("upload,freezoneadmin");
				ZalraDor.upload.NewUploadForm wizard = new ZalraDor.upload.NewUploadForm(null, "upload " + Guid.NewGuid().ToString("N"), "http://hoster.example/files/1/x.rar", false);
				wizard.Show();
				try {
					Control panel1 = Field<Control>(wizard, "currentPanel");
					Button edit = Field<Button>(panel1, "editLinksButton");
					// The edit button is waited for until it is visible; this test sets the
					// upload,freezoneadmin mode.
					Assert.True(WaitFor(() => edit.Visible));
					// OnDialog is armed first because the click opens the links dialog modally and
					// does not return until it closes; the timer ticks inside that dialog's loop.
					OnDialog<ZalraDor.upload.UploadEditLinksForm>(delegate(ZalraDor.upload.UploadEditLinksForm form) {
						// The text holds an empty line and spaces around the second link, to test
						// how the links are split and trimmed.
						Field<TextBox>(form, "textBoxLinks").Text = "http://hoster.example/files/2/y.rar\r\n\r\n http://files.example/z.rar ";
						Field<Button>(form, "buttonOK").PerformClick();
					});
					edit.PerformClick();
					TextBox links = Field<TextBox>(panel1, "linksTextBox");
					// Expected result: the empty line is dropped, the spaces are trimmed, and the
					// two links are joined with "; ".
					Assert.Equal("http://hoster.example/files/2/y.rar; http://files.example/z.rar", links.Text);
					Assert.True(links.ReadOnly);
					// The upload held by the first page carries the links as a two-element array.
					Assert.Equal(new[] { "http://hoster.example/files/2/y.rar", "http://files.example/z.rar" }, Field<Upload>(panel1, "upload").Links);
				} finally {
					wizard.Close();
				}
			});
		}

		[Fact]
		public void BrowseUploadsListsANewUpload()
		{
			// The upload is created on the service over RPC, not in the wizard. The search list is
			// matched by the upload's ID, the upload list by its title.
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				SetMode("upload");
				Upload upload = new Upload();
				upload.Title = "upload " + Guid.NewGuid().ToString("N");
				upload.Links = new string[] { "http://hoster.example/files/3/z.rar" };
				upload.Newsgroup = BackendServers.Group;
				using (NntpApp.nntp.server.RpcClient rpc = NntpApp.nntp.server.RpcClient.Upload())
					UploadRPC.CreateUpload(rpc, upload);

				JobsWindow.Open(delegate { ZalradorLinkUtil.OpenLink(main, "zalrador:?v=upload", false); });
				UploadTab.Instance.ShowBrowseUploads();
				Control browse = Field<Control>(UploadTab.Instance, "panelBrowse");
				// the category "All" clicked: the best uploads (shown first), then the latest
				NntpApp.controls.TableNewsgroupFilter filter = Field<NntpApp.controls.TableNewsgroupFilter>(browse, "m_TableFilter");
				Call(browse, "TableFilter_ItemClicked", filter.Items[0], 0, "");
				Control switcher = Field<Control>(browse, "m_SwitchPanel");
				Assert.True(WaitFor(() => Field<NntpApp.controls.Table<Upload>>(Field<Control>(switcher, "m_SearchListCtrl"), "table").Items.Exists(u => u.ID == upload.ID)));
				Field<TabControl>(switcher, "m_TabControl").SelectedTab = Field<TabPage>(switcher, "m_UploadTab");
				Assert.True(WaitFor(() => Field<NntpApp.controls.Table<Upload>>(Field<Control>(switcher, "m_UploadListCtrl"), "table").Items.Exists(u => u.Title == upload.Title)));
			});
		}

		[Fact]
		public void UploadAdminSetsTheStateOfAnotherUsersUpload()
		{
			// The upload is declared outside both windows so the admin window can find the
			// tester's upload by its ID.
			Upload upload = new Upload();
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				upload.Title = "upload " + Guid.NewGuid().ToString("N");
				upload.Links = new string[] { "http://hoster.example/files/4/w.rar" };
				upload.Newsgroup = BackendServers.Group;
				using (NntpApp.nntp.server.RpcClient rpc = NntpApp.nntp.server.RpcClient.Upload())
					UploadRPC.CreateUpload(rpc, upload);
			});
			// A second window, started for the admin account, sets the state of the upload that
			// tester created.
			JobsWindow.Run("admin", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				JobsWindow.Open(delegate { ZalradorLinkUtil.OpenLink(main, "zalrador:?v=upload", false); });
				UploadTab.Instance.ShowAdmin();
				Control panel = Field<Control>(UploadTab.Instance, "panelAdmin");
				NntpApp.controls.Table<Upload> table = Field<NntpApp.controls.Table<Upload>>(panel, "table");
				Assert.True(WaitFor(() => table.Items.Exists(u => u.ID == upload.ID)));
				table.SetSelectedIndex(table.Items.FindIndex(u => u.ID == upload.ID));
				Call(panel, "ChangeState", Upload.STATE_DONE, "");
				Assert.True(WaitFor(() => table.Items.Find(u => u.ID == upload.ID).State == Upload.STATE_DONE));
				int total;
				using (NntpApp.nntp.server.RpcClient rpc = NntpApp.nntp.server.RpcClient.Upload())
					Assert.Contains(UploadRPC.GetUploadList(rpc, "*", 0, 0, 0, out total), u => u.ID == upload.ID && u.State == Upload.STATE_DONE);
			});
		}

		[Fact]
		public void SuggestedWebsiteReachesTheWishListAndIsDeletedThere()
		{
			string link = "http://host" + Guid.NewGuid().ToString("N") + ".example/";
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				ZalraDor.upload.UploadSuggestionForm form = new ZalraDor.upload.UploadSuggestionForm();
				form.Show();
				Field<TextBox>(form, "textBoxLink").Text = link;
				Field<TextBox>(form, "textBoxEmail").Text = "tester@example.org";
				Field<TextBox>(form, "textBoxComment").Text = "files of all sizes";
				Field<Button>(form, "buttonSend").PerformClick();
				Assert.True(WaitFor(() => form.IsDisposed));
				Assert.Equal(DialogResult.OK, form.DialogResult);
			});
			// an administrator opens the wish list from the admin menu, views the wish and deletes it
			JobsWindow.Run("admin", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				Func<ToolStripItem> item = () => main.mainMenu.Items.OfType<ToolStripMenuItem>().Where(m => m.Name == "menu.admin")
					.SelectMany(m => m.DropDownItems.OfType<ToolStripItem>()).FirstOrDefault(i => i.Name == "menu.admin.uploadWebsiteAdmin");
				if (item() == null) {
					// When the admin menu lacks the item, the whole menu is cleared and rebuilt by
					// InitMenu, and the item function then looks it up again.
					main.mainMenu.Items.Clear();
					main.mainMenu.InitMenu();
				}
				item().PerformClick();
				ZalraDor.upload.UploadWebsiteAdminForm admin = Application.OpenForms.OfType<ZalraDor.upload.UploadWebsiteAdminForm>().Last();
				try {
					NntpApp.controls.TableUploadWishlist wishes = Field<NntpApp.controls.TableUploadWishlist>(admin, "tbl_link");
					Assert.True(WaitFor(() => wishes.Items.Exists(w => w.Link == link)));
					UploadWishlist wish = wishes.Items.Find(w => w.Link == link);
					Assert.Equal("tester@example.org", wish.EMail);
					Assert.Equal("files of all sizes", wish.Comment);
					wishes.SetSelectedIndex(wishes.Items.IndexOf(wish));
					string shown = null;
					// This is armed before ShowUploadWishlist, which the test expects to open the
					// view dialog for the selected wish; the dialog's text is read before it is
					// deleted.
					OnDialog<UploadWebsiteViewForm>(delegate(UploadWebsiteViewForm view) {
						shown = Field<TextBox>(view, "textBoxGoToURL").Text;
						Field<Button>(view, "buttonDelete").PerformClick();
					});
					Call(admin, "ShowUploadWishlist");
					Assert.Equal(link, shown);
					// The wish's link must be shown by the dialog and gone from the table, and the
					// service's list is checked afterwards.
					Assert.DoesNotContain(wish, wishes.Items);
					// the service's wish list no longer holds it
					using (NntpApp.nntp.server.RpcClient rpc = new NntpApp.nntp.server.RpcClient(NntpApp.nntp.server.RpcClient.ServerType.Newsgroup_Info))
						Assert.DoesNotContain(UploadWishlistRpc.QueryUploadWishlist(rpc), w => w.Link == link);
				} finally {
					// The admin form is closed even when an assertion fails.
					admin.Close();
				}
			});
		}

		/// <summary>The rights of the account's mode, as the program takes them at its start.</summary>
		private static void SetMode(string mode)
		{
			// The mode is stored, the rights are derived from it, and a unique chat nickname is
			// set, in that order.
			AppConfig.Instance.Set(AppConfig.KeyAccountMode, mode);
			Program.SetAdminPermissions(AppConfig.Instance.GetMode());
			NntpApp.nntp.chat.ChatUtil.SetNickname("uploader" + Guid.NewGuid().ToString("N").Substring(0, 8));
		}

		/// <summary>Fills in the next dialog of type T that opens (a modal one the step waits for).</summary>
		private static void OnDialog<T>(Action<T> fill) where T : Form
		{
			// A Windows Forms timer ticks on the window's thread, so it keeps running while a
			// modal dialog's loop holds the click. It polls every 100 ms and stops at the first
			// visible form of type T, so fill runs only once.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate {
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form != null) {
					timer.Stop();
					fill(form);
				}
			};
			timer.Start();
		}

		/// <summary>
		/// Only fields declared on the object's runtime type itself are found; for any other name
		/// GetField returns null and the call throws NullReferenceException.
		/// </summary>
		private static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// The arguments are passed as one array to the private method, so their count and types
		/// must match its parameters.
		/// </summary>
		private static void Call(object o, string name, params object[] args)
		{
			o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}

		private static bool WaitFor(Func<bool> done)
		{
			// The deadline is 60 seconds. Each round pumps pending messages with DoEvents, so
			// timers and handlers on this thread run, then sleeps 20 ms; a condition true after
			// 300 ms takes about 15 rounds.
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				Thread.Sleep(20);
			}
			// done is asked once more after the loop, so a condition that turns true at the
			// deadline still counts.
			return done();
		}
	}
}
