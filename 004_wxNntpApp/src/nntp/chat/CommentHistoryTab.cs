/*
 * Reduces the comment history tab to its message view. The view is moved from "panel" onto the tab
 * before the controls are created, and Layout makes it fill the tab's sizer. The panel is removed
 * first, but the local reference keeps its child reachable for the move.
 */
namespace wxNntpApp.nntp.chat
{
	[System.Windows.Forms.Customization.Customization( typeof( NntpApp.nntp.chat.CommentHistoryTab ) )]
	public class CommentHistoryTab : System.Windows.Forms.Customization.ILayout, System.Windows.Forms.Customization.IBeforeCreateControl
	{
		public CommentHistoryTab()
		{
		}

		public void BeforeCreateControl( System.Windows.Forms.Control Control )
		{
			System.Windows.Forms.Control panel = Control.Controls[ "panel" ];
			Control.Controls.Remove( panel );
			Control.Controls.Add( panel.Controls[ "chatMessageControl" ] );
		}

		public void Layout( System.Windows.Forms.Control Control )
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
			// Proportion 1 plus expand lets the view take all the space in the tab.
			sizer.Add( Control.Controls[ "chatMessageControl" ].WxWidgetsControl, 1, wx.SizerFlags.eEXPAND );
		}
	}
}
