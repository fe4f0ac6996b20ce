/*
 * Tests how XResourceFile.Load parses resource string files, and that the shipped English texts
 * hold the keys the screens look up.
 */
using System;
using System.IO;
using System.Text;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	public class XResourceFileTests
	{
		[Fact]
		public void SectionsKeysAndConstants()
		{
			// a strings file of the program's resources folder, named as the program names it
			string name = "strings" + Guid.NewGuid().ToString("N") + ".txt";
			// Load takes a bare name and looks in the resources folder under Program.AppPath, so
			// the test writes its file there.
			string file = Path.Combine(Path.Combine(Program.AppPath, "resources"), name);
			// The file starts with a byte order mark. Keys before any section go to the ""
			// section, == takes the value of the constant defined above, and only the first =
			// splits a line. Comments and blank lines are skipped, and a repeated section adds to
			// the first.
			File.WriteAllText(file, "# utf-8\nAPP = Zeitung f\u00FCr alle\n[Main]\ntitle == APP\nurl = a=b\n# comment\n\n"
				+ "[Other]\nx=1\n[Main]\nmore=yes\n", new UTF8Encoding(true));
			try {
				Map<string, Map<string, string>> res = XResourceFile.Load(name);
				Assert.Equal("Zeitung f\u00FCr alle", res[""]["APP"]);
				Assert.Equal("Zeitung f\u00FCr alle", res["Main"]["title"]);
				Assert.Equal("a=b", res["Main"]["url"]);
				Assert.Equal("yes", res["Main"]["more"]);
				Assert.Equal("1", res["Other"]["x"]);
				// The Map indexer gives null for a missing key, so this shows the comment line
				// added no key.
				Assert.Null(res["Other"]["# comment"]);
			} finally {
				File.Delete(file);
			}
		}

		/// <summary>The keys these screens look up have an English text.</summary>
		[Theory]
		[InlineData("Transferlist Tab", "status_error")]
		[InlineData("ZalraDor.forms.ArticleContextMenu", "ArticleContextMenu.mnParFiles.Text")]
		[InlineData("ZalraDor.forms.ArticleContextMenu", "ArticleContextMenu.mnParFiles.TextMulti")]
		[InlineData("ZalraDor.forms.ArticleContextMenu", "ArticleContextMenu.mnOpenNotebook.TextMulti")]
		[InlineData("ZalraDor.forms.ArticleContextMenu", "ArticleContextMenu.mnAdminDelete.Text")]
		[InlineData("ZalraDor.forms.ArticleContextMenu", "ArticleContextMenu.mnAdminDelete.TextMulti")]
		[InlineData("Resources", "no_additional_title")]
		[InlineData("Rar002000.201", "Title")]
		[InlineData("UnRarProgressForm", "Title")]
		public void ScreenKeysHaveEnglishTexts(string section, string key)
		{
			Assert.NotNull(new XResource(section).GetStringNull(key));
		}

		[Fact]
		public void MissingFileGivesNoSections()
		{
			Assert.Empty(XResourceFile.Load(Path.Combine(Path.GetTempPath(), "none" + Guid.NewGuid().ToString("N"))));
		}
	}
}
