/*
 * Uses Panels with a MinimumSize as items and places them through a BoxSizer or a single
 * AFSizerItem. After a position, a size and Layout or SetDimension, each test reads the panels'
 * Bounds. The tests cover minimum-size sums, spare room shared by proportion, alignment, borders
 * and nesting.
 */
using System.Drawing;
using System.Windows.Forms;
using NntpApp.forms;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The sizer rules the code-built forms are laid out with (forms/AF*, BoxSizer).
	/// </summary>
	public class LayoutTests
	{
		private static Panel Box(int width, int height)
		{
			Panel p = new Panel();
			p.MinimumSize = new Size(width, height);
			return p;
		}

		[Fact]
		public void VerticalSizerStacksItemsAndGivesSpareRoomByProportion()
		{
			Panel a = Box(50, 10), b = Box(30, 20), c = Box(40, 10);
			BoxSizer sizer = new BoxSizer(BoxSizer.BoxSizerOrientation.Vertical);
			sizer.Add(a, 0, AFSizerFlags.Expand, 0);
			sizer.Add(b, 1, AFSizerFlags.Expand, 0);
			sizer.AddSpacer(5);
			sizer.Add(c, 3, AFSizerFlags.Expand, 0);
			// The height adds up 10 + 20 + 5 + 10 = 45; the width is the widest item, 50.
			Assert.Equal(new Size(50, 45), sizer.MinimumSize);

			sizer.Position = new Point(2, 3);
			sizer.Size = new Size(100, 85);
			sizer.Layout();

			// 40 spare pixels: b gets 1/4, c gets 3/4; every item spans the full width
			Assert.Equal(new Rectangle(2, 3, 100, 10), a.Bounds);
			// 85 - 45 leaves 40 spare. b gets 10 (20 + 10 = 30, at y 3 + 10 = 13). After the
			// 5-pixel spacer, c starts at 48 with height 10 + 30 = 40.
			Assert.Equal(new Rectangle(2, 13, 100, 30), b.Bounds);
			Assert.Equal(new Rectangle(2, 48, 100, 40), c.Bounds);
		}

		[Fact]
		public void HorizontalSizerPlacesItemsSideBySide()
		{
			Panel a = Box(20, 10), b = Box(30, 10);
			BoxSizer sizer = new BoxSizer(BoxSizer.BoxSizerOrientation.Horizontal);
			sizer.Add(a, 0, AFSizerFlags.Expand, 0);
			// A 10×10 gap, so the minimum width is 20 + 10 + 30 = 60 and b starts at x 30.
			sizer.Add(10, 10);
			sizer.Add(b, 0, AFSizerFlags.Expand, 0);
			Assert.Equal(new Size(60, 10), sizer.MinimumSize);

			// Expand stretches both panels to the full 16-pixel height; with proportion 0 their
			// widths stay at their minimum.
			sizer.Size = new Size(60, 16);
			sizer.Layout();

			Assert.Equal(new Rectangle(0, 0, 20, 16), a.Bounds);
			Assert.Equal(new Rectangle(30, 0, 30, 16), b.Bounds);
		}

		[Theory]
		[InlineData(AFAlignment.AlignLeft, 0, 0)]
		[InlineData(AFAlignment.AlignRight, 80, 0)]
		[InlineData(AFAlignment.AlignCenter, 40, 15)]
		[InlineData(AFAlignment.AlignCenterHorizontal, 40, 0)]
		[InlineData(AFAlignment.AlignCenterVertical, 0, 15)]
		[InlineData(AFAlignment.AlignBottom, 0, 30)]
		public void ItemWithoutExpandKeepsItsMinimumSizeAndIsAligned(AFAlignment alignment, int x, int y)
		{
			Panel a = Box(20, 10);
			AFSizerItem item = new AFSizerItem(a, 0, 0, alignment);
			// In a 100×40 box a 20×10 item goes right to x 80, centers at x 40 and y 15, and goes
			// to the bottom at y 30.
			item.SetDimension(new Point(0, 0), new Size(100, 40));
			Assert.Equal(new Rectangle(x, y, 20, 10), a.Bounds);
		}

		[Fact]
		public void BordersAreAddedToTheMinimumAndKeptFreeOnAllSides()
		{
			Panel a = Box(20, 10);
			AFSizerItem item = new AFSizerItem(a, 0, AFSizerFlags.Expand, 0);
			item.LeftBorder = 5;
			item.RightBorder = 3;
			item.TopBorder = 2;
			item.BottomBorder = 4;
			// 20 + 5 + 3 = 28 wide and 10 + 2 + 4 = 16 high.
			Assert.Equal(new Size(28, 16), item.MinimumSize);

			item.SetDimension(new Point(10, 10), new Size(50, 30));
			// x = 10 + 5 = 15, y = 10 + 2 = 12, width 50 - 8 = 42, height 30 - 6 = 24.
			Assert.Equal(new Rectangle(15, 12, 42, 24), a.Bounds);
		}

		[Fact]
		public void NestedSizerIsLaidOutInsideItsItem()
		{
			Panel a = Box(10, 10), b = Box(10, 10);
			BoxSizer row = new BoxSizer(BoxSizer.BoxSizerOrientation.Horizontal);
			row.Add(a, 1, AFSizerFlags.Expand, 0);
			row.Add(b, 1, AFSizerFlags.Expand, 0);
			BoxSizer root = new BoxSizer(BoxSizer.BoxSizerOrientation.Vertical);
			root.AddSpacer(6);
			root.Add(row, 0, AFSizerFlags.Expand, 0);

			root.Size = new Size(40, 16);
			root.Layout();

			// The 6-pixel spacer pushes the row down, and the row's 40 pixels split 1:1 between a
			// and b.
			Assert.Equal(new Rectangle(0, 6, 20, 10), a.Bounds);
			Assert.Equal(new Rectangle(20, 6, 20, 10), b.Bounds);
		}

	}
}
