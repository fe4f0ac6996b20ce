/*
 * Lays out the no-results message as a 600-pixel-wide frame holding two wrapping labels stacked
 * with 10-pixel margins. Before creation it fixes the frame's width and clears WxCanSetMaximumSize
 * on each child. Layout then gives the control and the frame their own vertical sizers.
 */
using System.Windows.Forms;
using System.Drawing;
using wx;

namespace wxTelvovan.search
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.search.NoSearchResultsControl))]
	public class NoSearchResultsControlCustomization : System.Windows.Forms.Customization.ILayout, System.Windows.Forms.Customization.IBeforeCreateControl
	{
		public NoSearchResultsControlCustomization()
		{ }

		public void BeforeCreateControl(Control Control)
		{
			Control panelFrame = Control.Controls["panelFrame"];
			foreach (Control child in panelFrame.Controls)
				{
				child.WxCanSetMaximumSize = false;
				}
			// Equal minimum and maximum widths pin the frame at 600 pixels, while the height is
			// given as -1.
			panelFrame.MinimumSize = new Size(600, -1);
			panelFrame.MaximumSize = new Size(600, -1);

			(panelFrame.Controls["label1"] as Label).WXMultiline = true;
			(panelFrame.Controls["label2"] as Label).WXMultiline = true;
		}

		public void Layout(Control Control)
		{
			Control panelFrame = Control.Controls["panelFrame"];

			// First, add panelFrame
			wx.Sizer sizerP = new wx.BoxSizer(Orientation.wxVERTICAL);
			Control.WxWidgetsControl.Sizer = sizerP;
			sizerP.Add(panelFrame.WxWidgetsControl);

			// Second, labels
			wx.Sizer sizerLabels = new wx.BoxSizer(Orientation.wxVERTICAL);
			// label1 has no bottom border, so the gap between the two labels comes only from
			// label2's 10-pixel top margin.
			sizerLabels.Add(panelFrame.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
			sizerLabels.Add(panelFrame.Controls["label2"].WxWidgetsControl, 0, SizerFlags.wxALL, 10);
			panelFrame.WxWidgetsControl.Sizer = sizerLabels;
			Control.WxWidgetsControl.Layout();
		}
	}
}
