/*
 * Rearranges the chat tab in two steps. Before the controls are created, the message view is moved
 * out of "panel1" onto the tab itself, and the users table is given a width of 150. Layout then
 * places four cells in a 2×2 grid. BeforeCreateControl must come first, because Layout finds
 * "chatMessageControl" directly on the tab.
 */
namespace wxNntpApp.nntp.chat
{
	[System.Windows.Forms.Customization.Customization( typeof( NntpApp.nntp.chat.ChatTab ) )]
	public class ChatTab : System.Windows.Forms.Customization.ILayout, System.Windows.Forms.Customization.IBeforeCreateControl
	{
		public ChatTab()
		{
		}

		public void BeforeCreateControl( System.Windows.Forms.Control Control )
		{
			System.Windows.Forms.Control panel = Control.Controls[ "panel1" ];
			// The child is fetched before the panel is removed, while it is still reachable
			// through the panel.
			System.Windows.Forms.Control row1Control = panel.Controls[ "chatMessageControl" ];
			Control.Controls.Remove( panel );
			Control.Controls.Add( row1Control );
			Control.Controls[ "tableUsers" ].DoRequiresMinWidth = true;
			// Width is set to 150 together with the min-width flag above; the height of -1 is
			// passed on as is.
			Control.Controls[ "tableUsers" ].Size = new System.Drawing.Size( 150, -1 );
		}

		public void Layout( System.Windows.Forms.Control Control )
		{
			wx.FlexGridSizer flexSizer = new wx.FlexGridSizer( 2, 2, 10, 10 );
			// Only column 0 and row 0 grow, so extra space goes to the message view. The users
			// table keeps its width and the entry row keeps its height.
			flexSizer.AddGrowableCol( 0 );
			flexSizer.AddGrowableRow( 0 );
			flexSizer.Add( Control.Controls[ "chatMessageControl" ].WxWidgetsControl, 1, wx.SizerFlags.eEXPAND );
			flexSizer.Add( Control.Controls[ "tableUsers" ].WxWidgetsControl, 0, wx.SizerFlags.eEXPAND );
			wx.Sizer row2Sizer = new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
			// The text box takes the row's spare width (proportion 1) with a 3 px border all
			// round, and the smiley link follows 10 px to its right.
			row2Sizer.Add( Control.Controls[ "textBoxMessage" ].WxWidgetsControl, 1, wx.SizerFlags.eEXPAND | wx.SizerFlags.eALL, 3 );
			row2Sizer.Add( Control.Controls[ "linkLabelSmiley" ].WxWidgetsControl, 0, wx.SizerFlags.eLEFT, 10 );
			flexSizer.Add( row2Sizer, 0, wx.SizerFlags.eEXPAND );
			flexSizer.Add( Control.Controls[ "labelOnline" ].WxWidgetsControl, 0, wx.SizerFlags.eALIGN_CENTER_HORIZONTAL );
			// Proportion 1 with expand makes the grid fill the tab inside a 10 px margin.
			Control.WxWidgetsControl.Sizer.Add( flexSizer, 1, wx.SizerFlags.eEXPAND | wx.SizerFlags.eALL, 10 );
		}
	}
}
