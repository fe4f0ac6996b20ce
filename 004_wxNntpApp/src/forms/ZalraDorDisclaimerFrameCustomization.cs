/*
 * Before creation, colors layoutControl with WinUtil.ColorControl. In Layout, appends to the
 * frame's existing sizer a separator at its natural height, followed by layoutControl, which takes
 * all remaining space.
 */
using Nntp = NntpApp.nntp;
using System.Windows.Forms;
using wx = global::wx;
using System.Windows.Forms.Customization;
using NntpApp.util;

namespace wxNntpApp.forms
{
	[CustomizationAttribute(typeof(NntpApp.forms.ZalraDorDisclaimerFrame))]
	public class ZalraDorDisclaimerFrameCustomization
		: IBeforeCreateControl, ILayout
	{
		public void BeforeCreateControl(Control Control)
		{
			Control.Controls["layoutControl"].BackColor = WinUtil.ColorControl;
		}
		public void Layout(Control Control)
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;

			sizer.Add(Control.Controls["panelSeperatorControl"].WxWidgetsControl, 0, wx.SizerFlags.wxEXPAND, 0);
			sizer.Add(Control.Controls["layoutControl"].WxWidgetsControl, 1, wx.SizerFlags.wxEXPAND, 0);

		}
	}
}
