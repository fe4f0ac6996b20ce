/*
 * Stacks three rows on the thumbnail panel's existing sizer. The first row is the page label
 * beside the page link list, the second is the navigation buttons, and the third is the thumbnail
 * control. Only the thumbnail control has proportion 1, so it takes every pixel of extra height.
 * The first two rows have 10 px left, right and top borders.
 */
namespace wxNntpApp.nntp.thumbnail
{
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.thumbnail.ThumbnailsForThreadPanel) )]
	public class ThumbnailsForThreadPanel : System.Windows.Forms.Customization.ILayout
	{
		public ThumbnailsForThreadPanel()
		{
		}

		public void Layout( System.Windows.Forms.Control Control )
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
			wx.Sizer row1Sizer = new wx.BoxSizer( wx.Orientation.eHORIZONTAL );

			row1Sizer.Add( Control.Controls[ "labelPage" ].WxWidgetsControl, 0, wx.SizerFlags.eRIGHT, 10 );
			row1Sizer.Add( Control.Controls[ "linkListPage" ].WxWidgetsControl );
			sizer.Add( row1Sizer, 0, wx.SizerFlags.eLEFT | wx.SizerFlags.eRIGHT | wx.SizerFlags.eTOP, 10 );

			wx.Sizer row2Sizer = new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
			row2Sizer.Add( Control.Controls[ "navigationButtons" ].WxWidgetsControl, 0, wx.SizerFlags.eRIGHT, 10 );
			sizer.Add( row2Sizer, 0, wx.SizerFlags.eLEFT | wx.SizerFlags.eRIGHT | wx.SizerFlags.eTOP, 10 );

			// The border all round, including the bottom, closes the panel with a 10 px margin.
			sizer.Add( Control.Controls[ "thumbnailControl" ].WxWidgetsControl, 1, wx.SizerFlags.eEXPAND | wx.SizerFlags.eALL, 10 );
		}
	}
}
