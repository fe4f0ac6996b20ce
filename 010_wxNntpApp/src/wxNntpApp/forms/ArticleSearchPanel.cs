/*
 * Lays out the article search panel in its existing sizer: a row with the label, search box and Go
 * button, then the navigation toolbar, then the web browser, each with a 10-pixel border.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;
using NntpApp;

namespace wxNntpApp.forms
{
	[CustomizationAttribute(typeof(NntpApp.search.ArticleSearchPanel))]
	public class ArticleSearchPanel: ILayout
	{
		public void Layout(Control Control)
		{
			Sizer vertSizer = Control.WxWidgetsControl.Sizer;

			Sizer horzSizer = new BoxSizer(Orientation.Horizontal);
				horzSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.Right | SizerFlags.AlignCenterVertical, 10);
				horzSizer.Add(Control.Controls["textBoxSearch"].WxWidgetsControl, 0, SizerFlags.Right | SizerFlags.AlignCenterVertical, 10);
				horzSizer.Add(Control.Controls["buttonGo"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical);
			vertSizer.Add(horzSizer, 0, SizerFlags.Left | SizerFlags.Right | SizerFlags.Top, 10);
			vertSizer.Add(Control.Controls["toolbarNav"].WxWidgetsControl, 0, SizerFlags.Expand | SizerFlags.Left | SizerFlags.Right | SizerFlags.Top, 10);
			// Proportion 1 gives the browser all remaining height, while the rows above keep their
			// natural height.
			vertSizer.Add(Control.Controls["webbrowserControl"].WxWidgetsControl, 1, SizerFlags.Expand | SizerFlags.Left | SizerFlags.Right | SizerFlags.Bottom, 10);
		}
	}
}
