/*
 * Sets fonts and a highlight colour on the chat message control before it is created, then moves
 * its existing "layoutControl" child out of the control and into a new frame control named
 * "xlayoutControl". Layout later looks that frame up by name, so BeforeCreateControl must have run
 * first.
 */
using System.Drawing;
using System.Windows.Forms;
using wx;

namespace wxNntpApp.chat
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.chat.MessageControl))]
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.chat.ChatMessageControl))]
	public class ChatMessageControl : System.Windows.Forms.Customization.ILayout, System.Windows.Forms.Customization.IBeforeCreateControl
		{
		NntpApp.chat.MessageControl TheControl { get; set; }

		public ChatMessageControl()
		: base()
			{ }

		public void BeforeCreateControl(Control Control)
			{
			this.TheControl = (NntpApp.chat.MessageControl) Control;
			// The cast assumes a child named "layoutControl" exists and is a LayoutControl; it is
			// held in a local so it can be re-parented after its removal.
			NntpApp.util.layout.LayoutControl layout = (NntpApp.util.layout.LayoutControl) Control.Controls["layoutControl"];

			System.Drawing.Font fontText = new System.Drawing.Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Point, 0);
			TheControl.FontText = fontText;
			// Built from fontText, so the underline variant keeps its family and 12-point size.
			TheControl.FontTextUnderline = new System.Drawing.Font(fontText, FontStyle.Underline);
			TheControl.FontDate = new System.Drawing.Font("Arial", 10, FontStyle.Regular, GraphicsUnit.Point, 0);
			TheControl.ColorHighlight = Color.FromArgb(152, 183, 250);

			((System.Windows.Forms.Control) TheControl).Controls.Remove(layout);
			NntpApp.controls.XFrameControl frameLayout = new NntpApp.controls.XFrameControl();
			frameLayout.Name = "xlayoutControl";
			TheControl.Controls.Add(frameLayout);
			frameLayout.Controls.Add(layout);
			}

		public void Layout(Control Control)
			{
			wx.Sizer sizerMain = Control.WxWidgetsControl.RootContentPane.Sizer;
			// Proportion 1 with wxEXPAND lets the frame fill the root pane's sizer.
			sizerMain.Add(Control.Controls["xlayoutControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND);
			}
		}
}
