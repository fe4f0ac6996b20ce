/*
 * Sets the rating control's height to its font height and scales its width by the same factor to
 * keep its proportions; for example, height 20, font height 10 and width 100 give a factor of 0.5,
 * so the control becomes 10 by 50.
 */
using System.Windows.Forms;
using wx;

namespace wxNntpApp.controls
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.controls.RatingControl))]
	public class RatingControlCustomizaton : System.Windows.Forms.Customization.IBeforeCreateControl
	{
		public RatingControlCustomizaton()
			{ }

		public void BeforeCreateControl(Control Control)
			{
			float fontHeight = Control.Font.Height;
			float widthFactor = fontHeight / Control.Height;
			Control.Height = (int) fontHeight;
			Control.Width = (int) (Control.Width * widthFactor);
			}
		}
}
