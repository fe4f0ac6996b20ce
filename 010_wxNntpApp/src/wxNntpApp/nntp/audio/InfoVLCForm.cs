/*
 * Lays out the VLC info dialog in two steps. Before creation it fixes the info label's wrap width
 * from the dialog's client width. Layout then stacks the label, the link and a bottom row into the
 * root sizer, and finally fits the window to its content.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using wx;
using NntpApp.util.list;
using NntpApp.audio;

namespace wxNntpApp.nntp.audio
{
	[Customization(typeof(NntpApp.audio.InfoVLCForm))]
	public class InfoVLCForm: ILayout, IBeforeCreateControl
	{
		/// <summary>
		/// This runs before the wx widgets exist, so the label is created already wrapped; for
		/// example, a client width of 400 gives a line width of 360.
		/// </summary>
		public void BeforeCreateControl(Control Control)
		{
			((ILabel) Control.Controls["labelInfo"]).LineWidth = Control.ClientSize.Width - 40;
		}

		public void Layout(Control Control)
		{
			wx.Sizer Sizer = Control.WxWidgetsControl.RootContentPane.Sizer;

			Sizer.Add(Control.Controls["labelInfo"].WxWidgetsControl, 0, wx.SizerFlags.Top | wx.SizerFlags.Right | wx.SizerFlags.Left, 10);
			Sizer.Add(Control.Controls["linkLabelVLC"].WxWidgetsControl, 0, wx.SizerFlags.Top | wx.SizerFlags.Right | wx.SizerFlags.Left, 10);

			wx.Sizer LowerSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
			LowerSizer.Add(Control.Controls["checkBoxIgnore"].WxWidgetsControl, 0, wx.SizerFlags.Center);
			// The stretch spacer absorbs all spare width, which keeps the checkbox at the left
			// edge and pushes the OK button to the right.
			LowerSizer.AddStretchSpacer (1);
			LowerSizer.Add(Control.Controls["buttonOK"].WxWidgetsControl, 0, wx.SizerFlags.Center);

			Sizer.Add(LowerSizer, 0, wx.SizerFlags.Expand | wx.SizerFlags.All, 10);

			// Fit resizes the dialog to the minimum its sizers need, after all items have been
			// added.
			Control.WxWidgetsControl.Fit();
		}
	}
}
