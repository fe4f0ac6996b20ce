/*
 * Builds the receive-file chat dialog's layout on the form's existing sizer, looking each control
 * up by its name. Three blocks stack top to bottom: a heading label, a two-column grid of caption
 * and value pairs ending in a progress row, and a right-aligned row of buttons. The window is then
 * fitted to its content. Every name used here must exist on the form, because each lookup is
 * dereferenced at once.
 */
namespace wxNntpApp.nntp.chat
{
	[System.Windows.Forms.Customization.Customization( typeof( NntpApp.nntp.chat.ChatReceiveFileForm ) )]
	public class ChatReceiveFileForm : System.Windows.Forms.Customization.ILayout
	{
		public ChatReceiveFileForm()
		{
		}

		public void Layout( System.Windows.Forms.Control Control )
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;

			sizer.Add( Control.Controls[ "label1" ].WxWidgetsControl, 0, wx.SizerFlags.eLEFT | wx.SizerFlags.eRIGHT | wx.SizerFlags.eTOP, 10 );

			// The grid is 6 rows by 2 columns with 10 px gaps and fills row by row. Five caption
			// and value pairs take rows 1 to 5, and the sixth row is an empty cell followed by the
			// progress bar and percent.
			wx.FlexGridSizer flexSizer = new wx.FlexGridSizer( 6, 2, 10, 10 );
			flexSizer.Add( Control.Controls[ "label2" ].WxWidgetsControl );
			flexSizer.Add( Control.Controls[ "labelUser" ].WxWidgetsControl );
			flexSizer.Add( Control.Controls[ "label3" ].WxWidgetsControl );
			flexSizer.Add( Control.Controls[ "labelFilename" ].WxWidgetsControl );
			flexSizer.Add( Control.Controls[ "label9" ].WxWidgetsControl );
			flexSizer.Add( Control.Controls[ "labelType" ].WxWidgetsControl );
			flexSizer.Add( Control.Controls[ "label4" ].WxWidgetsControl );
			flexSizer.Add( Control.Controls[ "labelSize" ].WxWidgetsControl );
			flexSizer.Add( Control.Controls[ "label8" ].WxWidgetsControl );
			flexSizer.Add( Control.Controls[ "labelStatus" ].WxWidgetsControl );
			// The zero-size spacer fills the caption column of the sixth row, so the progress bar
			// lands under the values, not under the captions.
			flexSizer.AddSpacer( 0 );
			wx.Sizer progressSizer = new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
			progressSizer.Add( Control.Controls[ "progressBar" ].WxWidgetsControl, 0, wx.SizerFlags.eALIGN_CENTER_VERTICAL | wx.SizerFlags.eRIGHT, 10 );
			progressSizer.Add( Control.Controls[ "labelPercent" ].WxWidgetsControl, 0, wx.SizerFlags.eALIGN_CENTER_VERTICAL );
			flexSizer.Add( progressSizer );
			sizer.Add( flexSizer, 0, wx.SizerFlags.eLEFT | wx.SizerFlags.eRIGHT | wx.SizerFlags.eTOP, 10 );

			// The variable is reused for a new horizontal sizer of buttons; the earlier progress
			// sizer already belongs to the grid.
			progressSizer = new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
			// A 20 px gap after Open sets it apart from the OK/Cancel pair, which are only 10 px
			// apart.
			progressSizer.Add( Control.Controls[ "buttonOpen" ].WxWidgetsControl, 0, wx.SizerFlags.eRIGHT, 20 );
			progressSizer.Add( Control.Controls[ "buttonOK" ].WxWidgetsControl, 0, wx.SizerFlags.eRIGHT, 10 );
			progressSizer.Add( Control.Controls[ "buttonCancel" ].WxWidgetsControl );
			sizer.Add( progressSizer, 0, wx.SizerFlags.eALIGN_RIGHT | wx.SizerFlags.eALL, 10 );

			// Fit comes last so that the window size reflects every sizer added above.
			Control.WxWidgetsControl.Fit();
		}
	}
}
