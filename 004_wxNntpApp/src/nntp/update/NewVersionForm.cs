/*
 * Lays out the new-version dialog on its existing sizer. The info label sits on top, and a
 * right-aligned row holds Download and Close, 10 px apart. The window is then fitted to this
 * content.
 */
namespace wxNntpApp.nntp.update
{
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.update.NewVersionForm) )]
	public class NewVersionForm : System.Windows.Forms.Customization.ILayout
	{
		public NewVersionForm()
		{
		}

		public void Layout( System.Windows.Forms.Control Control )
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
			sizer.Add( Control.Controls[ "labelInfo" ].WxWidgetsControl, 0, wx.SizerFlags.eLEFT | wx.SizerFlags.eRIGHT | wx.SizerFlags.eTOP, 10 );
			wx.Sizer buttonsSizer = new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
			buttonsSizer.Add( Control.Controls[ "buttonDownload" ].WxWidgetsControl, 0, wx.SizerFlags.eRIGHT, 10 );
			buttonsSizer.Add( Control.Controls[ "buttonClose" ].WxWidgetsControl );
			// eALL puts a 10 px border on every side of the button row, while eALIGN_RIGHT pushes
			// it to the right edge.
			sizer.Add( buttonsSizer, 0, wx.SizerFlags.eALIGN_RIGHT | wx.SizerFlags.eALL, 10 );
			Control.WxWidgetsControl.Fit();
		}
	}
}
