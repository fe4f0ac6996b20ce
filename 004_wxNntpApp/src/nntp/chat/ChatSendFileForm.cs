/*
 * Lays out the send-file chat dialog as one 5-row, 2-column grid, placed with a 10 px border
 * inside the form's sizer. The rows are, in order: recipient, file text box with select button,
 * status, progress bar with percent, and the standard dialog buttons. Zero-size spacers fill the
 * empty left cells of the last two rows. Fit runs after the grid is attached.
 */
namespace wxNntpApp.nntp.chat
{
	[System.Windows.Forms.Customization.Customization( typeof( NntpApp.nntp.chat.ChatSendFileForm ) )]
	public class ChatSendFileForm : System.Windows.Forms.Customization.ILayout
	{
		public ChatSendFileForm()
		{
		}

		public void Layout( System.Windows.Forms.Control Control )
		{
			wx.Sizer sizer = new wx.FlexGridSizer( 5, 2, 10, 10 );
			sizer.Add( Control.Controls[ "label1" ].WxWidgetsControl );
			sizer.Add( Control.Controls[ "labelRecipient" ].WxWidgetsControl );
			// Only this caption is vertically centred, because its neighbour cell is taller,
			// holding both a text box and a button.
			sizer.Add( Control.Controls[ "label2" ].WxWidgetsControl, 0, wx.SizerFlags.eALIGN_CENTER_VERTICAL );
			wx.Sizer innerSizer = new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
			innerSizer.Add( Control.Controls[ "textBoxFile" ].WxWidgetsControl, 0, wx.SizerFlags.eEXPAND | wx.SizerFlags.eALIGN_CENTER_VERTICAL | wx.SizerFlags.eRIGHT, 10 );
			innerSizer.Add( Control.Controls[ "buttonSelectFile" ].WxWidgetsControl, 0, wx.SizerFlags.eALIGN_CENTER_VERTICAL );
			sizer.Add( innerSizer, 0, wx.SizerFlags.eEXPAND | wx.SizerFlags.eALIGN_CENTER_VERTICAL );
			sizer.Add( Control.Controls[ "label3" ].WxWidgetsControl );
			sizer.Add( Control.Controls[ "labelStatus" ].WxWidgetsControl );
			// Empty caption cell for row four, so the progress pair sits in the value column.
			sizer.AddSpacer( 0 );
			innerSizer = new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
			innerSizer.Add( Control.Controls[ "progressBar" ].WxWidgetsControl, 0, wx.SizerFlags.eEXPAND | wx.SizerFlags.eALIGN_CENTER_VERTICAL | wx.SizerFlags.eRIGHT, 10 );
			innerSizer.Add( Control.Controls[ "labelPercent" ].WxWidgetsControl, 0, wx.SizerFlags.eALIGN_CENTER_VERTICAL );
			sizer.Add( innerSizer, 0, wx.SizerFlags.eEXPAND );
			// Same for row five, so the buttons sit under the values.
			sizer.AddSpacer( 0 );
			// StdDialogButtonSizer puts the affirmative and cancel buttons in the platform's usual
			// order. Realize must run after both are set and before the sizer is added.
			wx.StdDialogButtonSizer buttonSizer = new wx.StdDialogButtonSizer();
			// The cast requires "buttonSend" and "buttonCancel" to be backed by wx buttons.
			buttonSizer.SetAffirmativeButton( (wx.Button)Control.Controls[ "buttonSend" ].WxWidgetsControl );
			buttonSizer.SetCancelButton( (wx.Button)Control.Controls[ "buttonCancel" ].WxWidgetsControl );
			buttonSizer.Realize();
			sizer.Add( buttonSizer, 0, wx.SizerFlags.eEXPAND );
			Control.WxWidgetsControl.Sizer.Add( sizer, 0, wx.SizerFlags.eALL, 10 );
			Control.WxWidgetsControl.Fit();
		}
	}
}
