/*
 * Sets a 2000×2000 scroll area on load and paints a gold background with two small black
 * rectangles.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NntpApp.forms
{
	public class TestPanel : UserControl
	{
		public TestPanel()
		{
			base.Load += delegate
			{
				AutoScrollMinSize = new Size(2000, 2000);
			};
			Paint += delegate(object sender, PaintEventArgs e)
			{
				e.Graphics.Clear(Color.Gold);
				e.Graphics.DrawRectangle(Pens.Black, 100, 100, 1, 1);
				e.Graphics.DrawRectangle(Pens.Black, 200, 100, 2, 2);
			};
		}
	}
}
