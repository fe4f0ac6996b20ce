/*
 * Calls RequiresMinWidth on the test graphics form before it is created, then lets its "panel"
 * child fill the root pane's sizer with no border.
 */
using System.Windows.Forms;
using wx;

namespace wxNntpWindows
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.forms.TestGraphicsForm))]
	public class TestGraphicsFormCustom : System.Windows.Forms.Customization.ILayout, System.Windows.Forms.Customization.IBeforeCreateControl
	{
		public TestGraphicsFormCustom()
			: base()
		{
		}

		public void BeforeCreateControl(Control Control)
			{
			Control.RequiresMinWidth();
			}

		public void Layout(Control Control)
			{
			wx.Sizer sizerP = Control.WxWidgetsControl.RootContentPane.Sizer;
			sizerP.Add(Control.Controls["panel"].WxWidgetsControl, 1, SizerFlags.wxEXPAND, 0);
			}
	}
}
