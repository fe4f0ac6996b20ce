/*
 * Each width is measured from a sample text in the shared font, so a group-name case passes when
 * shortening yields exactly that sample; the file-name keyword search is tested here as well.
 */
using System.Drawing;
using NntpApp.par;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Rules of the screens' tables, choosers and tabs: how group names are fitted into a column,
	/// which icon a category's stored icon number stands for, and when a closed tab is gone.
	/// </summary>
	public class ScreenRulesTests
	{
		/// <summary>
		/// Every width here is measured and drawn in this one font, so the expected strings fit
		/// exactly.
		/// </summary>
		private static readonly Font font = new Font(FontFamily.GenericSansSerif, 10f);

		/// <summary>
		/// Measures fitting on the Graphics of a throwaway 10x10 bitmap and asks the chosen
		/// shortener to fit name into that width.
		/// </summary>
		private static string Shorten(string name, string fitting, bool abbreviateAltBinaries)
		{
			using (Bitmap bitmap = new Bitmap(10, 10))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				int width = GraphicsUtil.MeasureString(g, font, fitting);
				// True selects the variant that first turns a leading alt.binaries into a.b.
				return abbreviateAltBinaries
					? GroupShortName.ShortenGroupName2Inst(g, font, width, name)
					: GroupShortName.ShortenGroupNameInst(g, font, width, name);
			}
		}

		[Theory]
		[InlineData("comp.lang.c", "comp.lang.c", "comp.lang.c")]
		[InlineData("comp.lang.csharp", "c.lang.csharp", "c.lang.csharp")]
		[InlineData("comp.lang.csharp", "c.l.csharp", "c.l.csharp")]
		public void GroupNamesLoseLeadingPartsFirst(string name, string fitting, string expected)
		{
			Assert.Equal(expected, Shorten(name, fitting, false));
		}

		[Fact]
		public void GroupNameTooWideEvenAsInitialsKeepsTheCutLastPart()
		{
			// Even the initials are wider than "wall", so the result is a cut front of "wallpaper"
			// followed by "..".
			string shortened = Shorten("alt.binaries.pictures.wallpaper", "wall", false);
			Assert.EndsWith("..", shortened);
			Assert.StartsWith(shortened.Substring(0, shortened.Length - 2), "wallpaper");
		}

		[Fact]
		public void AltBinariesIsAbbreviatedBeforeMeasuring()
		{
			Assert.Equal("a.b.sounds", Shorten("alt.binaries.sounds", "a.b.sounds", true));
			// With a null Graphics and a width of 0, the result is empty and not null.
			Assert.Equal(string.Empty, GroupShortName.ShortenGroupName(null, font, 0, "comp.lang.c"));
		}

		/// <summary>
		/// Numbers past the last flag (14) or below zero fall back to the same icon as 0.
		/// </summary>
		[Theory]
		[InlineData(0, "category_other.png")]
		[InlineData(1, "flag_de.png")]
		[InlineData(13, "flag_nl.png")]
		[InlineData(14, "category_other.png")]
		[InlineData(-1, "category_other.png")]
		public void CategoryIconNumberIsThePositionInTheChooser(int id, string icon)
		{
			Assert.Equal(icon, CategoryIcon.GetById(id).GetIcon());
		}

		[Fact]
		public void FindMoreFilesSearchesTheWordsAllFileNamesShare()
		{
			string[] names = { "My.Holiday.Video.part01.rar", "my.holiday.video.part02.rar", "My.Holiday.Video.vol03+04.par2" };
			// Words count as shared whatever their case (the second name is lower case); the
			// second argument caps how many come back, and no names give none.
			Assert.Equal(new[] { "Holiday", "Video" }, FindMoreFilesUtil.FindKeywords(names, 4));
			Assert.Equal(new[] { "Holiday" }, FindMoreFilesUtil.FindKeywords(names, 1));
			Assert.Empty(FindMoreFilesUtil.FindKeywords(new string[0], 4));
		}

		[Fact]
		public void ClosedTabIsGoneWhenTheTabsAreSaidToHaveChanged()
		{
			NntpApp.controls.XTabControl tabs = new NntpApp.controls.XTabControl();
			tabs.SetContentArea(new System.Windows.Forms.Panel());
			NntpApp.controls.XTabControl.Tab tab = tabs.AddTab("a", "A", new System.Windows.Forms.Panel());
			bool listed = true;
			// The handler runs while the event fires, so this checks the tab is already out of
			// Tabs by then.
			tabs.TabsChanged += delegate { listed = tabs.Tabs.Contains(tab); };
			tabs.CloseTab(tab);
			Assert.False(listed);
		}
	}
}
