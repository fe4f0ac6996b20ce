/*
 * Lay out two information dialogs. Before creation, each wraps its info label to the client width
 * less 40 pixels. Layout then appends the label and one or two link labels to the sizer the dialog
 * already owns, and ends with a row holding the checkbox on the left and OK on the right.
 */
using NntpApp;
using NntpApp.nntp.audio;
using NntpApp.util;
using wx;
// let CustomizationAttribute work
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using Button = System.Windows.Forms.Button;
using CheckBox = System.Windows.Forms.CheckBox;
using Control = System.Windows.Forms.Control;
using Label = System.Windows.Forms.Label;
using LinkLabel = System.Windows.Forms.LinkLabel;
using TextBox = System.Windows.Forms.TextBox;

namespace wxNntpApp.nntp.audio
{
	[CustomizationAttribute(typeof (NntpApp.nntp.audio.InfoVLCForm))]
	public class InfoVLCForm : ILayout, IBeforeCreateControl
	{
		/// <summary>
		/// With a 400-pixel client width the label wraps at 360, which leaves room for the 10-pixel
		/// left and right borders set in Layout.
		/// </summary>
		public void BeforeCreateControl(Control Control)
		{
			((ILabel) Control.Controls["labelInfo"]).LineWidth = Control.ClientSize.Width - 40;
		}
		public void Layout(Control Control)
		{
			// This appends to the control's existing sizer rather than creating one, so a sizer
			// must already be attached before Layout runs.
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
			sizer.Add(Control.Controls["labelInfo"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
			sizer.Add(Control.Controls["linkLabelVLC"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
			wx.Sizer okSizer = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			okSizer.Add(Control.Controls["checkBoxIgnore"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL);
			// The stretch spacer takes all free width, pushing buttonOK to the right edge while
			// the checkbox stays left.
			okSizer.AddStretchSpacer(1);
			okSizer.Add(Control.Controls["buttonOK"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL);
			sizer.Add(okSizer, 0, SizerFlags.wxEXPAND | wx.SizerFlags.wxALL, 10);

			// Fit resizes the dialog to its sizer's minimum size. InfoPlaylistForm.Layout does not
			// call it, so that dialog keeps its size.
			Control.WxWidgetsControl.Fit();
		}
	}

	[CustomizationAttribute(typeof (NntpApp.nntp.audio.InfoPlaylistForm))]
	public class InfoPlaylistForm : ILayout, IBeforeCreateControl
	{
		public void BeforeCreateControl(Control Control)
		{
			((ILabel) Control.Controls["labelInfo"]).LineWidth = Control.ClientSize.Width - 40;
		}
		/// <summary>
		/// This is the same arrangement as InfoVLCForm, with a second link label added and without
		/// the final Fit call.
		/// </summary>
		public void Layout(Control Control)
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
			sizer.Add(Control.Controls["labelInfo"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
			sizer.Add(Control.Controls["linkLabelVLC"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
			sizer.Add(Control.Controls["linkLabelWinAmp"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
			wx.Sizer okSizer = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			okSizer.Add(Control.Controls["checkBoxIgnore"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL);
			okSizer.AddStretchSpacer(1);
			okSizer.Add(Control.Controls["buttonOK"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_CENTER_VERTICAL);
			sizer.Add(okSizer, 0, SizerFlags.wxEXPAND | wx.SizerFlags.wxALL, 10);
		}
	}
}
