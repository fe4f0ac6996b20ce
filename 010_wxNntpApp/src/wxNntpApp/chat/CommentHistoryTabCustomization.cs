/*
 * Flattens the comment history tab: before creation the "chatMessageControl" is lifted out of its
 * "panel" wrapper, which is removed, so Layout finds it as a direct child and stretches it over
 * the root pane's sizer.
 */
using System.Windows.Forms;
using wx;

namespace wxNntpApp.chat
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.chat.CommentHistoryTab))]
	public class CommentHistoryTabCustomization : System.Windows.Forms.Customization.ILayout, System.Windows.Forms.Customization.IBeforeCreateControl
	{
		public CommentHistoryTabCustomization()
		{ }

		public void BeforeCreateControl(Control Control)
			{
			Control panel = Control.Controls["panel"];
			Control.Controls.Remove(panel);
			Control.Controls.Add(panel.Controls["chatMessageControl"]);
			}

		public void Layout(Control Control)
			{
			Control chatMessageControl = Control.Controls["chatMessageControl"];
			Control.WxWidgetsControl.RootContentPane.Sizer.Add(chatMessageControl.WxWidgetsControl, 1, SizerFlags.wxEXPAND);
			}
	}
}
