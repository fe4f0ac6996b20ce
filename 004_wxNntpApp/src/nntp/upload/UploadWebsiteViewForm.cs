/*
 * Fills the website view form's existing sizer with a label and field grid for link, e-mail and
 * comment, then a right-aligned row with Delete and OK buttons.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.UploadWebsiteViewForm))]
	public class UploadWebsiteViewForm : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			wx.Sizer boxSizer65 = Control.WxWidgetsControl.Sizer;
			
			// Three rows of two columns with 10-pixel gaps; row 2, the comment row, is the only
			// growable one, so it receives the grid's spare height.
			wx.Sizer flexGridSizer3 = new FlexGridSizer(3, 2, 10, 10);
			(flexGridSizer3 as wx.FlexGridSizer).AddGrowableRow(2);
			flexGridSizer3.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
			
			wx.Sizer boxSizer66 = new BoxSizer(Orientation.wxHORIZONTAL);
			// Proportion 0 in a horizontal sizer, so the link box keeps its natural width and
			// wxEXPAND only stretches it to the row's height.
			boxSizer66.Add(Control.Controls["textBoxLink"].WxWidgetsControl,  0, SizerFlags.wxEXPAND|SizerFlags.wxRIGHT, 10);
			boxSizer66.Add(Control.Controls["buttonOpen"].WxWidgetsControl);
			flexGridSizer3.Add(boxSizer66);
			
			flexGridSizer3.Add(Control.Controls["label2"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
			flexGridSizer3.Add(Control.Controls["textBoxEMail"].WxWidgetsControl, 0, SizerFlags.wxEXPAND|SizerFlags.wxALIGN_CENTER_VERTICAL);
			flexGridSizer3.Add(Control.Controls["label3"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
			flexGridSizer3.Add(Control.Controls["textBoxComment"].WxWidgetsControl, 1, SizerFlags.wxEXPAND|SizerFlags.wxALIGN_CENTER_VERTICAL);
			
			// Proportion 1 lets the grid take the form's spare height, which the growable row then
			// passes to the comment box.
			boxSizer65.Add(flexGridSizer3, 1, SizerFlags.wxEXPAND|SizerFlags.wxLEFT|SizerFlags.wxRIGHT|SizerFlags.wxTOP, 10);
			
			wx.Sizer boxSizer67 = new BoxSizer(Orientation.wxHORIZONTAL);
			// The stretch spacer pushes Delete and OK to the right edge.
			boxSizer67.AddStretchSpacer(1);
			boxSizer67.Add(Control.Controls["buttonDelete"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			boxSizer67.Add(Control.Controls["buttonOK"].WxWidgetsControl);
			
			boxSizer65.Add(boxSizer67, 0, SizerFlags.wxEXPAND|SizerFlags.wxALL, 10);
		}
		#endregion
	}
}
