using System;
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

		[Fact]
		public void ImageSearchShowsThePostedPicture()
		{
			string word = "pic" + Guid.NewGuid().ToString("N").Substring(0, 12);
			byte[] png;
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(6, 4))
			using (System.IO.MemoryStream stream = new System.IO.MemoryStream()) {
				bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				png = stream.ToArray();
			}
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
				Assert.True(GroupsJob.WaitFor(() => thumbs.Thumbnails.Exists(t => t.FileName == word + ".png") && pages.Visible), "pictures found: " + thumbs.Thumbnails.Count);
			});
		}

		[Fact]
		public void ArticleSearchOpensTheSearchPageOfItsText()
		{
			JobsWindow.Run(new string[0], main => {
				NntpApp.forms.SearchForm tab = (NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab();
				tab.SetSearchArticle(LinkFactory.Instance.CreateDefaultQuery("holiday sun"));
				NntpApp.forms.ArticleSearchForm panel = GroupsJob.Find<NntpApp.forms.ArticleSearchForm>(tab);
				Assert.Equal("holiday sun", panel.GetSearchText());
				// the panel's browser is given the provider's search page (Mono's browser has no engine: it stays blank)
				Assert.True(((Control)GroupsJob.Field(panel, "windows")).Visible);
			});
		}
	}
}
