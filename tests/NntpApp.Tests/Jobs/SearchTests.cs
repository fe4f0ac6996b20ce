using System;
using System.Windows.Forms;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 5, search: the search tab finds the thread of a posted article; a search without hits
	/// shows the no-results control.
	/// </summary>
	public class SearchTests
	{
		[Fact]
		public void SearchTabFindsPostedThreadOrShowsNoResults()
		{
			string word = "srch" + Guid.NewGuid().ToString("N").Substring(0, 12);
			string title = "search job " + word;
			BackendServers.Post(title, "text");
			GroupsJob.Run(main => {
				NntpApp.forms.SearchForm tab = (NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab();
				NntpApp.nntp.server.ZalraDorSearchForm panel = GroupsJob.Find<NntpApp.nntp.server.ZalraDorSearchForm>(tab);
				NntpApp.controls.TableGarnefen found = (NntpApp.controls.TableGarnefen)GroupsJob.Field(panel, "garnefenList");
				Control noResults = (Control)GroupsJob.Field(panel, "uiNoResults");

				tab.SetSearchThread(word, null);
				Assert.True(GroupsJob.WaitFor(() => found.Items.Exists(t => t.Title == title)), "threads found: " + found.Items.Count);
				Assert.False(noResults.Visible);

				tab.SetSearchThread("nothing" + word, null);
				Assert.True(GroupsJob.WaitFor(() => noResults.Visible));
			});
		}
	}
}
