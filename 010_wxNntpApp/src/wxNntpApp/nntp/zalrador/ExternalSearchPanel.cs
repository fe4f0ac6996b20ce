/*
 * Appends to the panel's existing sizer a 10-pixel gap, the toolbar at natural height, then the
 * browser, which takes all remaining space inside a 10-pixel border.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.controls;
using wx;
using NntpApp;

namespace wxNntpApp.nntp.zalrador
{
	[CustomizationAttribute(typeof(NntpApp.search.ExternalSearchPanel))]
	public class ExternalSearchPanel: ILayout
	{
		public void Layout(Control Control)
		{
			Sizer vertSizer = Control.WxWidgetsControl.Sizer;

			vertSizer.AddSpacer(10);
			vertSizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 0,
				SizerFlags.Left | SizerFlags.Right, 10
			);
			vertSizer.Add(Control.Controls["webbrowser"].WxWidgetsControl, 1,
				SizerFlags.Expand | SizerFlags.All, 10
			);
		}
	}
}
