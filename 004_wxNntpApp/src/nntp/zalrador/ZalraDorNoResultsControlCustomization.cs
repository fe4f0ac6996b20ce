/*
 * Prepares and lays out the no-results control. Before creation, it gives the inner frame panel a
 * minimum width and makes its labels multiline. At layout, it puts the panel in a vertical sizer
 * and stacks the five labels inside it.
 */
namespace wxNntpApp.nntp.zalrador
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	using ZalraDor.search;
	
	
	[CustomizationAttribute(typeof(global::ZalraDor.search.ZalraDorNoResultsControl))]
	public class ZalraDorNoResultsControlCustomization : ILayout, IBeforeCreateControl
	{
		#region IBeforeCreateControl implementation.
		public void BeforeCreateControl(Control Control)
		{
			Control panel = Control.Controls["panelFrame"];
			// Only the width gets a concrete floor of 600; the height is left at -1.
			panel.MinimumSize = new System.Drawing.Size(600, -1);
			
			foreach (Control control in panel.Controls)
				control.WxCanSetMaximumSize = false;
				
			(panel.Controls["label1"] as Label).WXMultiline = true;
			(panel.Controls["label2"] as Label).WXMultiline = true;
			(panel.Controls["label3"] as LinkLabel).WXMultiline = true;
			(panel.Controls["linkLabel1"] as LinkLabel).WXMultiline = true;
			(panel.Controls["linkLabel2"] as LinkLabel).WXMultiline = true;
		}
		#endregion
		#region ILayout implementation
		public void Layout(Control Control)
		{
			Control panel = Control.Controls["panelFrame"];
			wx.Sizer boxSizer1 = new BoxSizer(Orientation.wxVERTICAL);
			Control.WxWidgetsControl.Sizer = boxSizer1;
			// Added with default arguments, the panel keeps its own size instead of stretching
			// across the control.
			boxSizer1.Add(panel.WxWidgetsControl);
			
			wx.Sizer boxSizer2 = new BoxSizer(Orientation.wxVERTICAL);
			panel.WxWidgetsControl.Sizer = boxSizer2;
			
			// Each label has 10 pixels on left, right and top, and the last also at the bottom,
			// which gives even 10-pixel spacing with no doubled gaps.
			boxSizer2.Add( panel.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxLEFT|SizerFlags.wxRIGHT|SizerFlags.wxTOP, 10);
			boxSizer2.Add( panel.Controls["label2"].WxWidgetsControl, 0, SizerFlags.wxLEFT|SizerFlags.wxRIGHT|SizerFlags.wxTOP, 10);
			boxSizer2.Add( panel.Controls["label3"].WxWidgetsControl, 0, SizerFlags.wxLEFT|SizerFlags.wxRIGHT|SizerFlags.wxTOP, 10);
			boxSizer2.Add( panel.Controls["linkLabel1"].WxWidgetsControl, 0, SizerFlags.wxLEFT|SizerFlags.wxRIGHT|SizerFlags.wxTOP, 10);
			boxSizer2.Add( panel.Controls["linkLabel2"].WxWidgetsControl, 0, SizerFlags.wxALL, 10);
		}
		#endregion
	}
}
