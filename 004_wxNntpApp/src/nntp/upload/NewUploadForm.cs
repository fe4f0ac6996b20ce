/*
 * Lays out the new-upload wizard form: three page panels stacked vertically, a divider, then a
 * right-aligned row of Back, Next, Finish and Cancel buttons.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.NewUploadForm))]
	public class NewUploadForm : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			wx.Sizer boxSizer41 = new BoxSizer(Orientation.wxVERTICAL);
			// Each panel gets proportion 1 and a 10-pixel border on all sides, so spare height is
			// shared equally among the three panels.
			boxSizer41.Add(Control.Controls["panel1"].WxWidgetsControl,1,SizerFlags.wxEXPAND|SizerFlags.wxALL,10);
			boxSizer41.Add(Control.Controls["panel2"].WxWidgetsControl,1,SizerFlags.wxEXPAND|SizerFlags.wxALL,10);
			boxSizer41.Add(Control.Controls["panel3"].WxWidgetsControl,1,SizerFlags.wxEXPAND|SizerFlags.wxALL,10);
			boxSizer41.Add(Control.Controls["hDividerControl"].WxWidgetsControl, 0, SizerFlags.wxEXPAND);
			
			wx.Sizer boxSizer42 = new BoxSizer(Orientation.wxHORIZONTAL);
			// The stretch spacer absorbs spare width and pushes the buttons to the right edge;
			// Next's 20-pixel right border sets it further from Finish than the other 10-pixel
			// gaps.
			boxSizer42.AddStretchSpacer(1);
			boxSizer42.Add(Control.Controls["buttonBack"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			boxSizer42.Add(Control.Controls["buttonNext"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 20);
			boxSizer42.Add(Control.Controls["buttonFinish"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			boxSizer42.Add(Control.Controls["buttonCancel"].WxWidgetsControl);
			
			boxSizer41.Add(boxSizer42,0,SizerFlags.wxEXPAND|SizerFlags.wxALL,20);
			Control.WxWidgetsControl.Sizer = boxSizer41;
		}
		#endregion
	}
}
