/*
 * Arranges the virtual discussion form in two steps. First the message view is lifted out of
 * "panel1" onto the form before the controls are created. Layout then builds a 2×2 grid: the
 * message view and users table on top, the message box and smiley link below. Only the first row
 * and first column grow. Unlike the chat tab, no width is set here on the users table.
 */
namespace wxNntpApp.nntp.chat
{
	[System.Windows.Forms.Customization.Customization( typeof( NntpApp.nntp.chat.ChatVirtualDiscussionForm ) )]
	public class ChatVirtualDiscussionForm : System.Windows.Forms.Customization.ILayout, System.Windows.Forms.Customization.IBeforeCreateControl
	{
		public ChatVirtualDiscussionForm()
		{
		}

		public void BeforeCreateControl( System.Windows.Forms.Control Control )
		{
			System.Windows.Forms.Control panel = Control.Controls[ "panel1" ];
			// The child is added to the form before the panel is removed, while the panel still
			// holds it.
			Control.Controls.Add( panel.Controls[ "chatMessageControl" ] );
			Control.Controls.Remove( panel );
		}

		public void Layout( System.Windows.Forms.Control Control )
		{
			wx.Sizer panelSizer = Control.WxWidgetsControl.Sizer;
			wx.FlexGridSizer flexSizer = new wx.FlexGridSizer( 2, 2, 10, 10 );
			flexSizer.AddGrowableRow( 0 );
			flexSizer.AddGrowableCol( 0 );
			flexSizer.Add( Control.Controls[ "chatMessageControl" ].WxWidgetsControl, 1, wx.SizerFlags.eEXPAND );
			flexSizer.Add( Control.Controls[ "tableUsers" ].WxWidgetsControl, 0, wx.SizerFlags.eEXPAND );
			// The message box expands in its cell; because column 0 grows, it widens with the
			// window.
			flexSizer.Add( Control.Controls[ "textBoxMessage" ].WxWidgetsControl, 0, wx.SizerFlags.eEXPAND );
			flexSizer.Add( Control.Controls[ "linkLabelSmiley" ].WxWidgetsControl, 0, wx.SizerFlags.eALIGN_CENTER_HORIZONTAL );
			panelSizer.Add( flexSizer, 1, wx.SizerFlags.eEXPAND | wx.SizerFlags.eALL, 10 );
		}
	}
}
