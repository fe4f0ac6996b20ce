using System;
using System.Collections.Generic;
using NntpApp.forms;
using NntpApp.nntp.chat;
using NntpApp.nntp.upload;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Rules of the service's client side: upload links, chat nicknames and messages, and the
	/// search made from a downloaded file.
	/// </summary>
	public class BackendRulesTests
	{
		[Theory]
		[InlineData("http://files.example/a.rar", true, true)]
		[InlineData("https://files.example/", true, false)]
		[InlineData("https://files.example/", false, true)]
		[InlineData("ftp://files.example/a.rar", true, false)]
		[InlineData("files.example/a.rar", false, false)]
		public void UploadLinksMustBeWebAddresses(string link, bool needFile, bool valid)
		{
			Assert.Equal(valid, UploadUtil.IsValidUploadLink(link, needFile));
		}

		[Theory]
		[InlineData("http://dl.files.example/x.zip", true)]
		[InlineData("http://files.example/x.zip", true)]
		[InlineData("http://otherfiles.example/x.zip", false)]
		public void UploadLinksMustBeOnAcceptedWebsite(string link, bool match)
		{
			UploadWebsite site = new UploadWebsite();
			site.Link = "http://www.files.example/";
			Assert.Equal(match, UploadUtil.DoesLinkMatchWebsites(link, new List<UploadWebsite> { site }));
		}

		[Theory]
		[InlineData("  Alice_1 ", "Alice_1")]
		[InlineData("Guest123", null)]
		[InlineData("bad name", null)]
		[InlineData("abcdefghijklmnopqrstu", null)]
		public void NicknamesAreChecked(string nickname, string expected)
		{
			Assert.Equal(expected, ChatUtil.CheckNickname(nickname));
		}

		[Fact]
		public void ChatMessagesAreOneTrimmedLine()
		{
			Assert.Equal("hello world", ChatUtil.NormalizeMessage("  hello\r\nworld \t"));
			Assert.Equal(ChatUtil.MaxMessageLength, ChatUtil.NormalizeMessage(new string('x', 1000)).Length);
		}

		[Theory]
		[InlineData("/dl/Holiday.Pictures.part01.rar", "Holiday Pictures")]
		[InlineData("/dl/Some.Show.S01E02.avi", "Some Show")]
		[InlineData("/dl/x.vol00+01.par2", null)]
		public void DownloadedFileGivesSearch(string file, string query)
		{
			Assert.Equal(query, FileToSearchQuery.GetSearchQueryForFile(file));
		}
	}
}
