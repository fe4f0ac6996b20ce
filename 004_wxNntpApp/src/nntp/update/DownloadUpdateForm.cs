/*
 * Lays out the update download dialog on its existing sizer. It stacks a label, then a progress
 * row with a percent label, then a right-aligned Cancel button, and fits the window to the result.
 * The percent label gets a minimum width before the fit, so the calculated size already allows
 * room for it.
 */
namespace wxNntpApp.nntp.update
{
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.update.DownloadUpdateForm) )]
	public class DownloadUpdateForm : System.Windows.Forms.Customization.ILayout
	{
		public DownloadUpdateForm()
		{
		}

		public void Layout( System.Windows.Forms.Control Control )
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
			sizer.Add( Control.Controls[ "label1" ].WxWidgetsControl, 0, wx.SizerFlags.eLEFT | wx.SizerFlags.eRIGHT | wx.SizerFlags.eTOP, 10 );
			wx.Sizer progressSizer = new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
			progressSizer.Add( Control.Controls[ "progressBar" ].WxWidgetsControl, 0, wx.SizerFlags.eALIGN_CENTER_VERTICAL | wx.SizerFlags.eRIGHT, 10 );
			// The percent label is vertically centred beside the bar, 10 px to its right.
			progressSizer.Add( Control.Controls[ "labelPercent" ].WxWidgetsControl, 0, wx.SizerFlags.eEXPAND | wx.SizerFlags.eALIGN_CENTER_VERTICAL );
			// A minimum width of 35 px stops the label from shrinking below that as its text
			// changes; a height of -1 leaves the height alone.
			Control.Controls[ "labelPercent" ].WxWidgetsControl.MinSize = new System.Drawing.Size( 35, -1 );
			sizer.Add( progressSizer, 0, wx.SizerFlags.eLEFT | wx.SizerFlags.eRIGHT | wx.SizerFlags.eTOP, 10 );
			sizer.Add( Control.Controls[ "buttonCancel" ].WxWidgetsControl, 0, wx.SizerFlags.eALIGN_RIGHT | wx.SizerFlags.eALL, 10 );
			Control.WxWidgetsControl.Fit();
		}
	}
}
