/*
 * Holds an image, two rectangles and an integer offset; new instances start with no image and zero
 * offset.
 */
using System.Drawing;
using System.Windows.Forms;
namespace NntpApp.forms
{
	public class ThumbElem
	{
		public Rectangle Area;
		public Rectangle OuterArea;
		public Image Image;
		public int DeltaX;
		public ThumbElem()
		{
			Image = null;
			DeltaX = 0;
		}
	}
}
