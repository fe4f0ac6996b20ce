/*
 * Puts layoutControl into the sizer the form already has, with proportion 1 and wxEXPAND, so it
 * fills all free space.
 */
using Nntp = NntpApp.nntp;
using System.Windows.Forms;

using wx=global::wx;
using System.Windows.Forms.Customization;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(NntpApp.forms.DiscussionForm))]
    public class DiscussionForm : ILayout
    {

		public void Layout(Control Control)
		{
			wx.Sizer baseSizer = Control.WxWidgetsControl.Sizer;

            baseSizer.Add(Control.Controls["layoutControl"].WxWidgetsControl, 1, wx.SizerFlags.wxEXPAND);
		}
    }
}
