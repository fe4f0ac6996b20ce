/*
 * Builds the upload tab: a top row with a 10-pixel indent and the toolbar, then the my-uploads,
 * browse-uploads and admin panels stacked below.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.UploadTab))]
	public class UploadTabCustomization : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			wx.Sizer boxSizer26 = new BoxSizer(Orientation.wxVERTICAL);
			
			wx.Sizer boxSizer30 = new BoxSizer(Orientation.wxHORIZONTAL);
			boxSizer30.AddSpacer(10);
			boxSizer30.Add(Control.Controls["toolbar"].WxWidgetsControl,0,SizerFlags.wxEXPAND);
			
			boxSizer26.Add(boxSizer30);
			
			wx.SizerFlags flags = wx.SizerFlags.wxEXPAND | wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxBOTTOM;
			int spacing = 10;
			// All three panels share proportion 1 and a 10-pixel border on left, right and bottom,
			// so spare height is split equally among them.
			boxSizer26.Add(Control.Controls["myUploadsPanel"].WxWidgetsControl, 1, flags, spacing);
			boxSizer26.Add(Control.Controls["browseUploadsPanel"].WxWidgetsControl, 1, flags, spacing);
			boxSizer26.Add(Control.Controls["uploadAdminPanel"].WxWidgetsControl, 1, flags, spacing);

			Control.WxWidgetsControl.Sizer = boxSizer26;
		}
		#endregion
	}
}
