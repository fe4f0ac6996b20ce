/*
 * Arrange the chat ban request dialog. Before creation, chatMessageControl is moved out of panel1
 * straight into the dialog and panel1 is dropped. Layout then stacks the info label, a username
 * row, a notice label, the message control and an OK/Cancel row. Layout looks up
 * chatMessageControl on the dialog itself, so BeforeCreateControl must run first.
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
	[CustomizationAttribute(typeof(NntpApp.nntp.chat.ChatBanRequestForm))]
	public class ChatBanRequestForm : ILayout, IBeforeCreateControl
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
			// The label wraps at the initial width less 40, which covers the 10-pixel borders on
			// each side.
			labelInfo.LineWidth = Control.InitialSize.Width - 40;
			sizer.Add(labelInfo.WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			// username
			wx.Sizer userNameSizer = new BoxSizer(Orientation.wxHORIZONTAL);
			userNameSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			userNameSizer.Add(Control.Controls["labelUsername"].WxWidgetsControl);
			sizer.Add(userNameSizer, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			// ban label
			sizer.Add(Control.Controls["label3"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			// chat message
			sizer.Add(Control.Controls["chatMessageControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			// button sizer
			wx.StdDialogButtonSizer okCancelSizer = new StdDialogButtonSizer();
			// StdDialogButtonSizer orders the two buttons the platform's usual way. Realize must
			// run after both buttons are set and before the sizer is added.
			okCancelSizer.SetAffirmativeButton((wx.Button) Control.Controls["buttonOK"].WxWidgetsControl);
			okCancelSizer.SetCancelButton((wx.Button) Control.Controls["buttonCancel"].WxWidgetsControl);
			okCancelSizer.Realize();
			sizer.Add(okCancelSizer, 0, SizerFlags.wxEXPAND | SizerFlags.wxALL, 10);
		}
	}
}
