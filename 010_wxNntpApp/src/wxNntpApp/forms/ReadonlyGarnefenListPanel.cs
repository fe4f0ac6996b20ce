/*
 * Adds the panel's "table" child to the panel's own sizer, stretched to fill it with a 10-pixel
 * margin on every side.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;

namespace wxNntpApp.forms
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.garnefen.ReadonlyGarnefenListPanel))]
	public class ReadonlyGarnefenListPanel : System.Windows.Forms.Customization.ILayout
	{
		public ReadonlyGarnefenListPanel()
			{ }

		public void Layout(Control Control)
			{
			wx.Sizer sizerP = Control.WxWidgetsControl.Sizer;
			sizerP.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxALL, 10);
			}
	}
}
