using System;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The program's own links: made by the link factory, read back by it.
	/// </summary>
	public class LinkTests
	{
		public LinkTests()
		{
			if (LinkFactory.Instance == null) {
				LinkFactory.Instance = new LinkFactory();
			}
		}

		[Fact]
		public void ThreadAndFileLinksKeepTheirIds()
		{
			Link thread = LinkFactory.Instance.ParseLink(LinkFactory.Instance.NewThreadLink(123456, true).ToString());
			Assert.True(thread.IsThreadLink);
			Assert.Equal(123456, thread.ID);
			Assert.True(thread.StartDownload);

			long[] ids = { 5, 3, 1000, 7 };
			Link files = LinkFactory.Instance.ParseLink(LinkFactory.Instance.NewFileLink(ids, false).ToString());
			Assert.True(files.IsFileLink);
			Assert.Equal(new long[] { 3, 5, 7, 1000 }, files.IDs);
			Assert.False(files.StartDownload);
		}

		[Fact]
		public void SearchLinkKeepsItsText()
		{
			Link link = LinkFactory.Instance.ParseLink(LinkFactory.Instance.NewSearchFileLink("holiday & sun \"ä\"").ToString());
			Assert.True(link.IsSearchFile);
			Assert.Equal("holiday & sun \"ä\"", link.SearchQuery.SearchText);
		}

		[Fact]
		public void LinkWithSlashesOpensItsGroup()
		{
			Link link = LinkFactory.Instance.ParseLink("zalrador://?n=alt.test");
			Assert.True(link.IsNewsgroup);
			Assert.Equal("alt.test", link.Newsgroup);
		}

		[Theory]
		[InlineData("http://example.org/?t=abc")]
		[InlineData("zalrador:?x=1")]
		[InlineData("")]
		public void OtherTextsAreNoLinks(string text)
		{
			Assert.False(Link.IsValidLink(text));
		}
	}
}
