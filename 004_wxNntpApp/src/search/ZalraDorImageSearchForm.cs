/*
 * Lays out the image search form from top to bottom: a label, search box and Go button, an image
 * button bar, a navigation and page-link row, the no-results label, and the thumbnail area, which
 * takes the remaining space.
 */
namespace wxNntpApp.search
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	using ZalraDor.search;
	
	
	[System.Windows.Forms.Customization.CustomizationAttribute(typeof(ZalraDor.search.ZalraDorImageSearchForm))]
	public class ZalraDorImageSearchForm : ILayout, IBeforeCreateControl
	{
		#region IBeforeCreateControl implementation. 
		public void BeforeCreateControl(Control Control)
		{
			// Set before creation; the search box is later placed with proportion 0, so its width
			// comes from the control itself.
			Control.Controls["textBoxSearch"].DoRequiresMinWidth = true;
		}
		#endregion
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			wx.Sizer boxSizer26 = new BoxSizer(Orientation.wxVERTICAL);
			
			// One row and two columns with 10-pixel gaps: the right-aligned label, then the
			// box-and-button row; no column is growable.
			wx.Sizer flexGridSizer1 = new FlexGridSizer(1, 2, 10, 10);
			flexGridSizer1.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxALIGN_RIGHT|SizerFlags.wxALIGN_CENTER_VERTICAL);
			
			wx.Sizer boxSizer27 = new BoxSizer(Orientation.wxHORIZONTAL);
			boxSizer27.Add(Control.Controls["textBoxSearch"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxRIGHT, 10);
			boxSizer27.Add(Control.Controls["buttonGo"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
			flexGridSizer1.Add(boxSizer27, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
			
			boxSizer26.Add(flexGridSizer1, 0, SizerFlags.wxLEFT|SizerFlags.wxRIGHT|SizerFlags.wxTOP, 10);
			// The button bar has only left and right borders and the grid above has no bottom
			// border, so the bar sits directly below the search row.
			boxSizer26.Add(Control.Controls["imageButtonBar"].WxWidgetsControl, 0, SizerFlags.wxRIGHT|SizerFlags.wxLEFT, 10);
			
			wx.Sizer boxSizer28 = new BoxSizer(Orientation.wxHORIZONTAL);
			boxSizer28.Add(Control.Controls["navigationButtons"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			boxSizer28.Add( Control.Controls["labelPage"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxALIGN_RIGHT|SizerFlags.wxRIGHT, 10);
			boxSizer28.Add(Control.Controls["linkListPages"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
			boxSizer26.Add(boxSizer28, 0, SizerFlags.wxLEFT, 10);
			
			boxSizer26.Add(Control.Controls["labelNoResults"].WxWidgetsControl, 0, SizerFlags.wxALL, 10);
			// Only the thumbnail control has proportion 1, so it receives all spare height while
			// everything above keeps its natural height.
			boxSizer26.Add( Control.Controls["thumbnailControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND|SizerFlags.wxALL, 10);
			
			Control.WxWidgetsControl.Sizer = boxSizer26;
		}
		#endregion

	}
}
