using System;
using System.Collections.Generic;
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
		[Fact]
		public void NewUploadShowsInMyUploads()
		{
			Exception error = null;
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				try {
					// the rights an upload admin's account has (the stand-in lists no accepted
					// upload websites, which only such an admin may pass) and a chat nickname
					AppConfig.Instance.Set(AppConfig.KeyAccountMode, "upload,freezoneadmin");
					Program.SetAdminPermissions(AppConfig.Instance.GetMode());
					NntpApp.nntp.chat.ChatUtil.SetNickname("uploader" + Guid.NewGuid().ToString("N").Substring(0, 8));
					string title = "upload " + Guid.NewGuid().ToString("N");
					// the test group in the list of all groups, as the group list job leaves it
					if (!NewsgroupList.AllGroups.Contains(BackendServers.Group))
						NewsgroupList.AllGroups.Add(new Newsgroup(BackendServers.Group));

					ZalraDor.upload.NewUploadForm wizard = new ZalraDor.upload.NewUploadForm(null, title, "http://rapidshare.com/files/1/x.rar", false);
					wizard.Show();
					Button next = Field<Button>(wizard, "nextButton"), finish = Field<Button>(wizard, "finishButton");
					Assert.True(WaitFor(() => next.Enabled));
					next.PerformClick();
					Control panel2 = Field<Control>(wizard, "currentPanel");
					NntpApp.controls.TableNewsgroupFilter categories = Field<NntpApp.controls.TableNewsgroupFilter>(panel2, "categories");
					NntpApp.controls.TableNewsgroup groups = Field<NntpApp.controls.TableNewsgroup>(panel2, "groups");
					// a category, and the group searched by name (an upload admin searches all groups)
					categories.SetSelectedIndex(0);
					Call(panel2, "categories_SelectionChanged", categories.GetSelectedItems());
					Field<Control>(panel2, "search").Text = BackendServers.Group;
					Call(panel2, "FilterChanged");
					Assert.True(groups.Items.Exists(g => g.Name == BackendServers.Group));
					groups.SetSelectedIndex(groups.Items.FindIndex(g => g.Name == BackendServers.Group));
					Call(panel2, "groups_SelectionChanged", groups.GetSelectedItems());
					Assert.True(next.Enabled);
					next.PerformClick();
					Assert.True(WaitFor(() => finish.Enabled));
					finish.PerformClick();
					Assert.True(WaitFor(() => wizard.IsDisposed || !wizard.Visible));
					Assert.Equal(DialogResult.OK, wizard.DialogResult);

					JobsWindow.Open(delegate { ZalradorLinkUtil.OpenLink(main, "zalrador:?v=upload", false); });
					Assert.NotNull(UploadTab.Instance);
					UploadTab.Instance.ShowMyUploads();
					NntpApp.controls.Table<Upload> mine = Field<NntpApp.controls.Table<Upload>>(Field<Control>(UploadTab.Instance, "panelMy"), "tableUploads");
					Assert.True(WaitFor(() => mine.Items.Exists(u => u.Title == title)));
				} catch (Exception e) {
					error = e;
				}
			});
			if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
		}

		private static T Field<T>(object o, string name)
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		private static void Call(object o, string name, params object[] args)
		{
			o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
		}

		private static bool WaitFor(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(15);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return done();
		}
	}
}
