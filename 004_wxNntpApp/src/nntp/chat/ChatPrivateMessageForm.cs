/*
 * Arrange the private chat window. Before creation, chatMessageControl is moved from panelFrame
 * into the form and panelFrame is removed. Layout then stacks a row of three buttons, the message
 * control taking all extra height, and a row with the text box and the smiley link. Layout needs
 * that move done first.
 */
#region Using directives

using System.Windows.Forms.Customization;
using NntpCore;
using NntpApp.nntp.chat;
using NntpApp.util;
using wx;

#endregion

namespace wxNntpApp.nntp.chat
{
	[CustomizationAttribute(typeof(NntpApp.nntp.chat.ChatPrivateMessageForm))]
	public class ChatPrivateMessageForm : ILayout, IBeforeCreateControl
	{
		public void BeforeCreateControl(System.Windows.Forms.Control Control)
		{
			// move chatMessageControl into its new parent (remove old one)
			System.Windows.Forms.Control panelFrame = Control.Controls["panelFrame"];
			Control.Controls.Add(panelFrame.Controls["chatMessageControl"]);
			Control.Controls.Remove(panelFrame);
		}
		public void Layout(System.Windows.Forms.Control Control)
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;

			Sizer topSizer = new BoxSizer(Orientation.wxHORIZONTAL);
			topSizer.Add(Control.Controls["buttonIgnore"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			topSizer.Add(Control.Controls["buttonSendFile"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			topSizer.Add(Control.Controls["buttonNotify"].WxWidgetsControl);
			sizer.Add(topSizer, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			sizer.Add(Control.Controls["chatMessageControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			Sizer bottomSizer = new BoxSizer(Orientation.wxHORIZONTAL);
			// The text box has proportion 0 in its horizontal row, so wxEXPAND stretches it only
			// to the row height, not across the width.
			bottomSizer.Add(Control.Controls["textBoxMessage"].WxWidgetsControl, 0, SizerFlags.wxEXPAND | SizerFlags.wxRIGHT, 10);
			bottomSizer.Add(Control.Controls["linkLabelSmiley"].WxWidgetsControl);
			sizer.Add(bottomSizer, 0, SizerFlags.wxEXPAND | SizerFlags.wxALL, 10);
		}
	}
}
