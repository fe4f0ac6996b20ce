/*
 * Builds the debug inspector's layout by hand. A vertical sizer set on the form holds a two-column
 * grid with the object-count label and value, then the table, which takes all spare height, then
 * four controls stacked below it. BeforeCreateControl does nothing.
 */
using System.Windows.Forms;
using wx;

namespace wxNntpApp.forms
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.forms.DebugInspector))]
	public class DebugInspector : System.Windows.Forms.Customization.IBeforeCreateControl, System.Windows.Forms.Customization.ILayout
	{
		public DebugInspector()
			{
			}

		public void BeforeCreateControl(Control Control)
			{
			}

		public void Layout(Control Control)
			{
			Control.Controls["table"].Font = new System.Drawing.Font(new wx.Font(wxOSXSystemFont.wxOSX_SYSTEM_FONT_SMALL));
			wx.Sizer sizerP = new wx.BoxSizer(Orientation.wxVERTICAL);
			Control.WxWidgetsControl.Sizer = sizerP;

			Control.RequiresLayoutOnResize();

			// Two columns, with 3-pixel vertical and horizontal gaps.
			FlexGridSizer sizerInfo = new FlexGridSizer(2, 3, 3);
			sizerP.Add(sizerInfo, 0, SizerFlags.wxEXPAND);
			sizerInfo.Add(Control.FindControl("labelNumObjects").WxWidgetsControl);
			sizerInfo.Add(Control.FindControl("valueNumObjects").WxWidgetsControl, 0, SizerFlags.wxEXPAND);

			sizerP.Add(Control.FindControl("table").WxWidgetsControl, 1, SizerFlags.wxEXPAND);
			sizerP.Add(Control.FindControl("takeSnapshot").WxWidgetsControl);
			sizerP.Add(Control.FindControl("dump").WxWidgetsControl);
			sizerP.Add(Control.FindControl("refresh").WxWidgetsControl);
			sizerP.Add(Control.FindControl("logEnable").WxWidgetsControl);

			// Applies the new sizer once all the children are in it.
			Control.WxWidgetsControl.Layout();
			}
	}
}
