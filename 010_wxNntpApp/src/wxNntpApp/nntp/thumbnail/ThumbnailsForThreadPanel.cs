/*
 * Lays out the thumbnails panel for a thread in its existing sizer. The page label and page link
 * list go on top, with the navigation buttons in a row below them. The thumbnail control then
 * fills the rest of the panel.
 */
using NntpApp.garnefen;
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;

namespace wxNntpApp.nntp.thumbnail {
	[CustomizationAttribute(typeof (NntpApp.garnefen.ThumbnailsForThreadPanel))]
	public class ThumbnailsForThreadPanel: ILayout {
		public ThumbnailsForThreadPanel() {}
	
		public void Layout(Control Control) {
			Sizer sizer = Control.WxWidgetsControl.Sizer;
	
			Sizer sizerNew = new BoxSizer(Orientation.Horizontal);
			sizerNew.Add(Control.Controls["labelPage"].WxWidgetsControl, 0, SizerFlags.Right, 10);
			sizerNew.Add(Control.Controls["linkListPage"].WxWidgetsControl);
			sizer.Add(sizerNew, 0, SizerFlags.Left | SizerFlags.Right | SizerFlags.Top, 10);

			sizerNew = new BoxSizer(Orientation.Horizontal);
			sizerNew.Add(Control.Controls["navigationButtons"].WxWidgetsControl, 0, SizerFlags.Right, 10);
			sizer.Add(sizerNew, 0, SizerFlags.Left | SizerFlags.Right | SizerFlags.Top, 10);

			// Proportion 1 with Expand lets the thumbnail area take all remaining space, with a
			// 10-pixel border.
			sizer.Add(Control.Controls["thumbnailControl"].WxWidgetsControl, 1, SizerFlags.Expand | SizerFlags.All | SizerFlags.Left | SizerFlags.Bottom, 10);
		}
	}
}
