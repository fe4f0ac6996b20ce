/*
 * Builds articles from subject strings alone and checks SeriesFinder.Find. The expected series
 * holds the posts that differ from the chosen post only in one number, ordered by that number,
 * with the subjects missing between them named in MissingInfo.
 */
using System;
using System.Collections.Generic;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// A post's series: the posts whose subject differs only in one number, ordered by it, with
	/// the missing numbers named.
	/// </summary>
	public class SeriesFinderTests
	{
		private static Article Post(string subject)
		{
			Article a = new Article();
			a.Subject = subject;
			return a;
		}

		[Fact]
		public void FindsTheSeriesAndItsGaps()
		{
			List<Article> posts = new List<Article> {
				Post("Show S01E03 [2/9]"), Post("Show S01E01 [2/9]"), Post("Other S01E02 [2/9]"),
				Post("Show S01E05 [2/9]"), Post("Show S01E02 [2/9]") };
			SeriesFinder finder = new SeriesFinder();
			// posts[0] is E03. "Other" differs in more than the number and is left out. E04 lies
			// between E01 and E05, so it is named with the rest of the subject unchanged.
			Assert.True(finder.Find(posts, posts[0], false));
			Assert.Equal(new[] { "Show S01E01 [2/9]", "Show S01E02 [2/9]", "Show S01E03 [2/9]", "Show S01E05 [2/9]" },
				finder.FoundArticles.ConvertAll(a => a.Subject).ToArray());
			Assert.Equal(new List<string> { "Show S01E04 [2/9]" }, finder.MissingInfo);
		}

		[Fact]
		public void APostAloneIsNoSeries()
		{
			List<Article> posts = new List<Article> { Post("Holiday photos"), Post("Show 1"), Post("Other 2") };
			SeriesFinder finder = new SeriesFinder();
			// Neither "Holiday photos" nor "Show 1" has a partner that differs only in its number,
			// so Find fails whatever the flag. The failed search leaves FoundArticles empty.
			Assert.False(finder.Find(posts, posts[1], true));
			Assert.False(finder.Find(posts, posts[0], false));
			Assert.Empty(finder.FoundArticles);
		}
	}
}
