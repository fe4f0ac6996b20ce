/*
 * A text element shown as a link, with a hand cursor, text selection turned off, and dark blue
 * text that turns dark red under the mouse.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NntpApp.util.layout
{
	public class ElLink : ElText
	{
		public string LinkURL;

		public ElLink(Font font, string text) : base(font, text)
		{
			Cursor = Cursors.Hand;
			CanSelectText = false;
			ColorTextNormal = Color.DarkBlue;
			ColorTextMouseOver = Color.DarkRed;
		}
	}
}
