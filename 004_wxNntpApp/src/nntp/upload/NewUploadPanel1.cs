/*
 * Builds the first wizard page: a two-column grid of label and input rows for link and title, then
 * the websites label, table and suggestion link stacked below.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.NewUploadPanel1))]
	public class NewUploadPanel1 : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			wx.Sizer boxSizer53 = new BoxSizer(Orientation.wxVERTICAL);
			// Three rows by two columns with 10-pixel gaps, filled left to right by the Add calls:
			// row 0 holds the link label and box, row 1 holds two 5-pixel spacers as an empty
			// separator, and row 2 holds the title label and box. Column 1 is growable, so the
			// input rows take any extra width.
			wx.Sizer flexGridSizer1 = new FlexGridSizer(3, 2, 10, 10);
			(flexGridSizer1 as wx.FlexGridSizer).AddGrowableCol(1);
			flexGridSizer1.Add(Control.Controls["labelLink"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
			
			wx.Sizer boxSizer54 = new BoxSizer(Orientation.wxHORIZONTAL);
			boxSizer54.Add(Control.Controls["textBoxLink"].WxWidgetsControl, 1, SizerFlags.wxEXPAND|SizerFlags.wxALIGN_CENTER_VERTICAL);
			boxSizer54.Add(Control.Controls["buttonEditLinks"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxLEFT, 10);
			flexGridSizer1.Add(boxSizer54, 0, SizerFlags.wxEXPAND|SizerFlags.wxALIGN_CENTER_VERTICAL);
			
			flexGridSizer1.AddSpacer(5);
			
			flexGridSizer1.AddSpacer(5);
			
			flexGridSizer1.Add(Control.Controls["labelTitle"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
			
			// Reassigning the variable starts a second row sizer; the first one stays in the grid
			// cell it was added to.
			boxSizer54 = new BoxSizer(Orientation.wxHORIZONTAL);
			boxSizer54.Add(Control.Controls["textBoxTitle"].WxWidgetsControl, 1, SizerFlags.wxEXPAND|SizerFlags.wxALIGN_CENTER_VERTICAL);
			boxSizer54.Add(Control.Controls["buttonQuery"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxLEFT, 10);
			flexGridSizer1.Add(boxSizer54, 0, SizerFlags.wxEXPAND|SizerFlags.wxALIGN_CENTER_VERTICAL);
			
			boxSizer53.Add(flexGridSizer1, 0, SizerFlags.wxEXPAND);
			boxSizer53.AddSpacer(20);
			boxSizer53.Add(Control.Controls["labelWebsites"].WxWidgetsControl);
			// Only the table has proportion 1, so it absorbs the page's spare height, with 10
			// pixels above and below.
			boxSizer53.Add(Control.Controls["tableUploadWebsite"].WxWidgetsControl, 1, SizerFlags.wxEXPAND|SizerFlags.wxTOP|SizerFlags.wxBOTTOM, 10);
			boxSizer53.Add(Control.Controls["linkLabelSuggest"].WxWidgetsControl);

			Control.WxWidgetsControl.Sizer = boxSizer53;			
		}
		#endregion
	}
}
