/*
 * Arrange the chat ban vote dialog like the ban request dialog. chatMessageControl is lifted out
 * of panel1 before creation. Layout then stacks the info label, the username row, a notice, the
 * message, a time row, a further label and a Yes/No/Cancel row. Layout relies on that move having
 * happened.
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
	[CustomizationAttribute(typeof(NntpApp.nntp.chat.ChatBanVoteForm))]
	public class ChatBanVoteForm : ILayout, IBeforeCreateControl
	{
		public void BeforeCreateControl(System.Windows.Forms.Control Control)
		{
			// move into its new parent (remove old one)
			System.Windows.Forms.Control panel = Control.Controls["panel1"];
			Control.Controls.Add(panel.Controls["chatMessageControl"]);
			Control.Controls.Remove(panel);
		}
		public void Layout(System.Windows.Forms.Control Control)
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;

			// label info
			System.Windows.Forms.Label labelInfo = (System.Windows.Forms.Label) Control.Controls["labelInfo"];
			// Unlike the ban request dialog, the wrap width here is the outer Size less 50, not
			// InitialSize less 40.
			labelInfo.LineWidth = Control.Size.Width - 50;
			sizer.Add(labelInfo.WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			// username
			Sizer userNameSizer = new BoxSizer(Orientation.wxHORIZONTAL);
			userNameSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			userNameSizer.Add(Control.Controls["labelUsername"].WxWidgetsControl);
			sizer.Add(userNameSizer, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			// ban label
			sizer.Add(Control.Controls["label3"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			// This 5-pixel gap sits above the message control, which is added with left and right
			// borders only and no top border.
			sizer.AddSpacer(5);

			// chat message
			sizer.Add(Control.Controls["chatMessageControl"].WxWidgetsControl, 1, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxEXPAND, 10);

			// spam label
			userNameSizer = new BoxSizer(Orientation.wxHORIZONTAL);
			userNameSizer.Add(Control.Controls["label2"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			userNameSizer.Add(Control.Controls["labelTime"].WxWidgetsControl);
			sizer.Add(userNameSizer, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			// more spam msg
			sizer.Add(Control.Controls["label4"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			// button sizer
			userNameSizer = new BoxSizer(Orientation.wxHORIZONTAL);
			userNameSizer.Add(Control.Controls["buttonYes"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			userNameSizer.Add(Control.Controls["buttonNo"].WxWidgetsControl);
			// The stretch spacer keeps Yes and No on the left and pushes Cancel to the right edge.
			userNameSizer.AddStretchSpacer(1);
			userNameSizer.Add(Control.Controls["buttonCancel"].WxWidgetsControl);
			sizer.Add(userNameSizer, 0, SizerFlags.wxEXPAND | SizerFlags.wxALL, 10);
		}
	}
}
