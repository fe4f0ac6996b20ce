/*
 * Tests newsgroup classification and the grouping of posts. NewsgroupFilter presets and
 * NewsgroupFilterCategory judge a Newsgroup by its name and by the category IDs set on it.
 * ArticleMultipart collects numbered parts, ThreadAnalyser picks an action for a list of posts,
 * and SubjectToTitle cuts a subject down to a title.
 */
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.server;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Newsgroup filters, thread analysis and the grouping of posted parts into files.
	/// </summary>
	public class NewsgroupTests
	{
		private static Newsgroup group(string name, params int[] categories)
		{
			Newsgroup g = new Newsgroup(name);
			// An empty category list becomes null rather than an empty array, so a group built
			// without categories has none set at all.
			g.CategoryIDs = categories.Length == 0 ? null : categories;
			return g;
		}

		/// <summary>
		/// Judged by name alone: binaries groups count as binary, with movies or music picked by
		/// the part after "binaries". Groups without "binaries" count as text, even one whose name
		/// mentions movies.
		/// </summary>
		[Theory]
		[InlineData("alt.binaries.movies.divx", true, false, true, false)]
		[InlineData("alt.binaries.sounds.mp3", true, false, false, true)]
		[InlineData("de.comp.lang.csharp", false, true, false, false)]
		[InlineData("alt.movies.discussion", false, true, false, false)]
		public void FiltersTellGroupsByName(string name, bool binary, bool text, bool movies, bool music)
		{
			Newsgroup g = group(name);
			Assert.Equal(binary, NewsgroupFilter.AllBinaries.Filter(g, false));
			Assert.Equal(text, NewsgroupFilter.Text.Filter(g, false));
			Assert.Equal(movies, NewsgroupFilter.Movies.Filter(g, false));
			Assert.Equal(music, NewsgroupFilter.Music.Filter(g, false));
		}

		[Fact]
		public void FiltersUseTheIndexCategories()
		{
			// The provider's category wins over a name that says nothing.
			Newsgroup g = group("alt.binaries.misc", PresetGroupCategory.BinaryMusic.ID);
			Assert.True(NewsgroupFilter.Music.Filter(g, false));
			Assert.True(new NewsgroupFilterCategory(PresetGroupCategory.BinaryMusic, "music").Filter(g, false));
			Assert.False(new NewsgroupFilterCategory(PresetGroupCategory.BinaryGames, "games").Filter(g, false));
			// A group filed under no category counts as binary only by its name.
			Assert.False(NewsgroupFilter.AllBinaries.Filter(group("alt.misc"), false));
			Assert.True(NewsgroupFilter.AllBinaries.Filter(group("alt.misc", PresetGroupCategory.BinaryBooks.ID), false));
		}

		private static Article post(string subject, long size)
		{
			Article a = new Article();
			a.MessageID = "<" + System.Guid.NewGuid().ToString("N") + "@test>";
			a.Subject = subject;
			a.Size = size;
			return a;
		}

		[Fact]
		public void PartsFormAFileOnlyWhenAllArrived()
		{
			ArticleMultipart file = new ArticleMultipart();
			file.TotalParts = 2;
			file.Add(post("movie.avi (1/2)", 1000), 1);
			Assert.False(file.IsComplete());
			// A repeated part number keeps the larger article.
			file.Add(post("movie.avi (1/2)", 500), 1);
			file.Add(post("movie.avi (2/2)", 700), 2);
			Assert.True(file.IsComplete());
			Assert.Equal(1000, file.GetPart(1).Size);
		}

		[Fact]
		public void AnalyserSuggestsWhatADoubleClickDoes()
		{
			ThreadAnalyser a = new ThreadAnalyser();

			// Two text subjects, one a reply, suggest a discussion and offer no file.
			a.Analyse(new List<Article> { post("Question about yEnc", 900), post("Re: Question about yEnc", 800) });
			Assert.Equal(ThreadAnalyser.Action.Discussion, a.SuggestedAction);
			Assert.Null(a.DownloadFile);

			Article movie = post("\"holiday.avi\" yEnc (1/1)", 5000000);
			// One large yEnc file with a reply suggests opening that file, while the discussion
			// stays enabled.
			a.Analyse(new List<Article> { movie, post("Re: nice", 700) });
			Assert.Equal(ThreadAnalyser.Action.OpenFile, a.SuggestedAction);
			Assert.Same(movie, a.DownloadFile);
			Assert.True(a.DiscussionEnabled);

			// Two picture posts suggest a slideshow, which enables the list download but not the
			// single one.
			a.Analyse(new List<Article> { post("\"a.jpg\" yEnc", 90000), post("\"b.jpg\" yEnc", 80000) });
			Assert.Equal(ThreadAnalyser.Action.Slideshow, a.SuggestedAction);
			Assert.True(a.DownloadListEnabled);
			Assert.False(a.DownloadSingleEnabled);
		}

		/// <summary>
		/// The first case drops the [01/20] counter, the quotes, ".part01.rar", "yEnc", the (1/50)
		/// count and the trailing number. The second drops only ".mp3" and the (1/5) count.
		/// </summary>
		[Theory]
		[InlineData("[01/20] - \"Holiday Pictures 2009.part01.rar\" yEnc (1/50) 12345678", "Holiday Pictures 2009")]
		[InlineData("Some Album - 03 - Track.mp3 (1/5)", "Some Album - 03 - Track")]
		public void SubjectBecomesTitle(string subject, string title)
		{
			Assert.Equal(title, SubjectToTitle.Convert(subject));
		}
	}
}
