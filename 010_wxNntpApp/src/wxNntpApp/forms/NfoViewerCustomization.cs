/*
 * Puts the viewer's "layoutControl" child in the root pane's sizer with proportion 1 and wxEXPAND
 * so that it fills the window; the before-create hook is empty.
 */
using System.Windows.Forms;
using wx;

namespace wxNntpApp.forms
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.forms.NfoViewer))]
	public class NfoViewerCustomization : System.Windows.Forms.Customization.ILayout, System.Windows.Forms.Customization.IBeforeCreateControl
	{
		public NfoViewerCustomization()
			: base()
		{
		}

		public void BeforeCreateControl(Control Control)
			{
			}

		public void Layout(Control Control)
			{
			wx.Sizer sizerP = Control.WxWidgetsControl.RootContentPane.Sizer;
			sizerP.Add(Control.Controls["layoutControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND);
			}
	}
}
