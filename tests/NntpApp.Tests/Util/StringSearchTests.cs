/*
 * Tests the query language of StringSearch.Parse. Every plain word must occur in the text, case
 * ignored; a quoted phrase must occur as written; a word or phrase after a minus must not occur.
 */
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	public class StringSearchTests
	{
		[Theory]
		[InlineData("linux iso", "Debian Linux 12 ISO image", true)]
		[InlineData("linux iso", "Debian Linux 12 image", false)]
		[InlineData("\"linux iso\"", "my linux iso", true)]
		[InlineData("\"linux iso\"", "iso for linux", false)]
		[InlineData("alt.binaries -erotica", "alt.binaries.pictures", true)]
		[InlineData("alt.binaries -erotica", "alt.binaries.erotica.x", false)]
		[InlineData("-\"bad word\" good", "good and bad word", false)]
		[InlineData("MiXeD", "mixed case", true)]
		public void AllWordsMustOccurAndExcludedNone(string query, string text, bool expected)
		{
			Assert.Equal(expected, StringSearch.Parse(query).Search(text));
		}

		[Theory]
		[InlineData(null)]
		[InlineData("")]
		[InlineData("   ")]
		[InlineData("\"\"")]
		public void NothingToSearchForParsesToNull(string query)
		{
			Assert.Null(StringSearch.Parse(query));
		}

		/// <summary>
		/// With null text a required word fails, while a query made only of exclusions matches.
		/// </summary>
		[Fact]
		public void NullTextMatchesOnlyExclusions()
		{
			Assert.False(StringSearch.Parse("a").Search(null));
			Assert.True(StringSearch.Parse("-a").Search(null));
		}
	}
}
