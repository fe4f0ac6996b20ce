/*
 * Calls RequiresMinHeight and RequiresMinWidth on each icon component before it is created; no
 * layout step is supplied.
 */
using wx;

namespace wxNntpWindows.controls
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.controls.IconComponent))]
	public class IconComponentCustomization : System.Windows.Forms.Customization.IBeforeCreateControl
	{
		public IconComponentCustomization()
			{ }

		public void BeforeCreateControl(System.Windows.Forms.Control Control)
			{
			Control.RequiresMinHeight();
			Control.RequiresMinWidth();
			}
	}
}
