/*
 * Pins StringUtil's number parsing, emptiness checks, line splitting, cutting to length,
 * message-id comparison, zero padding and ideogram test.
 */
using System;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	public class StringUtilTests
	{
		/// <summary>
		/// Surrounding spaces are allowed and a sign is kept. Trailing letters, empty, null and
		/// 99999999999, which is beyond the int range, all give the default.
		/// </summary>
		[Theory]
		[InlineData("42", 7, 42)]
		[InlineData(" 8080 ", 7, 8080)]
		[InlineData("-1", 7, -1)]
		[InlineData("12a", 7, 7)]
		[InlineData("", 7, 7)]
		[InlineData(null, 7, 7)]
		[InlineData("99999999999", 7, 7)]
		public void ToIntGivesDefaultForAnythingNotANumber(string text, int def, int expected)
		{
			Assert.Equal(expected, StringUtil.ToInt(text, def));
		}

		[Fact]
		public void ToLongTakesLongValues()
		{
			Assert.Equal(99999999999L, StringUtil.ToLong("99999999999", 0));
			Assert.Equal(-1L, StringUtil.ToLong("u12", -1));
		}

		/// <summary>
		/// A single space counts as not empty; only null and "" are empty.
		/// </summary>
		[Theory]
		[InlineData(null, true)]
		[InlineData("", true)]
		[InlineData(" ", false)]
		[InlineData("a", false)]
		public void EmptyMeansNullOrNoCharacters(string s, bool empty)
		{
			Assert.Equal(empty, StringUtil.IsEmpty(s));
			Assert.Equal(!empty, StringUtil.IsNotEmpty(s));
		}

		/// <summary>
		/// Both \r\n and \n end a line, and the blank line between them stays as "". Null gives no
		/// lines at all.
		/// </summary>
		[Fact]
		public void SplitLinesTakesBothLineEndsAndKeepsEmptyLines()
		{
			Assert.Equal(new[] { "a", "", "b", "c" }, StringUtil.SplitLines("a\r\n\r\nb\nc"));
			Assert.Empty(StringUtil.SplitLines(null));
		}

		[Theory]
		[InlineData("abcdef", 3, "abc")]
		[InlineData("ab", 3, "ab")]
		[InlineData(null, 3, null)]
		public void LeftCutsToLength(string s, int len, string expected)
		{
			Assert.Equal(expected, StringUtil.Left(s, len));
		}

		/// <summary>
		/// The lower of two strings wins, so "&lt;a@x&gt;" beats "&lt;b@x&gt;" in either order. A
		/// null on one side yields the other.
		/// </summary>
		[Theory]
		[InlineData("<b@x>", "<a@x>", "<a@x>")]
		[InlineData("<a@x>", "<b@x>", "<a@x>")]
		[InlineData(null, "<b@x>", "<b@x>")]
		[InlineData("<a@x>", null, "<a@x>")]
		public void MinPicksTheLowerMessageId(string a, string b, string expected)
		{
			Assert.Equal(expected, StringUtil.Min(a, b));
		}

		[Fact]
		public void TwoDigitsPadsWithZero()
		{
			Assert.Equal("05:30", StringUtil.TwoDigits(5) + ":" + StringUtil.TwoDigits(30));
		}

		/// <summary>
		/// CJK ideographs, hiragana and Hangul syllables count; Latin letters, accented or not, do
		/// not.
		/// </summary>
		[Theory]
		[InlineData('\u6F22', true)]
		[InlineData('\u3042', true)]
		[InlineData('\uAC00', true)]
		[InlineData('a', false)]
		[InlineData('\u00E9', false)]
		public void IdeogramsAreCjkKanaAndHangul(char ch, bool expected)
		{
			Assert.Equal(expected, StringUtil.IsIdeogramChar(ch));
		}
	}
}
