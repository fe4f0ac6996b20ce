/*
 * Tests three text helpers: the letter pattern that compares names with digits ignored, URL
 * encoding of query values, and mail address checks.
 */
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	public class TextRuleTests
	{
		/// <summary>
		/// Digit runs of different values match, as part03 and part14 do, and case is ignored. But
		/// a1b against ab fails, so the digit's position still counts.
		/// </summary>
		[Theory]
		[InlineData("Show.S01E02.part03.rar", "show.s01e02.part14.rar", true)]
		[InlineData("cd1.avi", "CD2.AVI", true)]
		[InlineData("cd1.avi", "cd1.mkv", false)]
		[InlineData("a1b", "ab", false)]
		public void LetterPatternIgnoresDigitsAndCase(string a, string b, bool expected)
		{
			Assert.Equal(expected, StringLetterPattern.MatchesPattern(b, StringLetterPattern.GetPattern(a)));
		}

		[Fact]
		public void NullPatternMatchesNothing()
		{
			Assert.False(StringLetterPattern.MatchesPattern("a", null));
		}

		/// <summary>
		/// Spaces become +, reserved characters become %XX in upper case, and non-ASCII text
		/// becomes its UTF-8 bytes, so ü is %C3%BC. The characters - _ . ~ stay as they are, and
		/// null gives "".
		/// </summary>
		[Theory]
		[InlineData("a b", "a+b")]
		[InlineData("x&y=z?", "x%26y%3Dz%3F")]
		[InlineData("f\u00FCr", "f%C3%BCr")]
		[InlineData("a-b_c.d~", "a-b_c.d~")]
		[InlineData(null, "")]
		public void UrlEncodingOfQueryValues(string s, string expected)
		{
			Assert.Equal(expected, URLEncoding.Encode(s));
		}

		[Fact]
		public void UrlEncodingCanUsePercentForSpaceAndOtherEncodings()
		{
			// Passing false turns spaces into %20, and a Latin-1 encoding makes ü the single byte
			// %FC.
			Assert.Equal("a%20b", URLEncoding.Encode("a b", false, System.Text.Encoding.UTF8));
			Assert.Equal("f%FCr", URLEncoding.Encode("f\u00FCr", System.Text.Encoding.GetEncoding("iso-8859-1")));
		}

		[Theory]
		[InlineData("user@example.com", true)]
		[InlineData("first.last+tag@mail.example.co.uk", true)]
		[InlineData("user@localhost", false)]
		[InlineData("user@@example.com", false)]
		[InlineData("us er@example.com", false)]
		[InlineData("@example.com", false)]
		[InlineData("user@example.", false)]
		[InlineData(null, false)]
		public void MailAddresses(string address, bool valid)
		{
			Assert.Equal(valid, MailUtil.IsValidAddress(address));
		}
	}
}
