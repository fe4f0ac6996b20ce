/*
 * Lays out the third wizard page: a comment label and a comment box that takes all spare height,
 * then a row with the author label, author box and signature check box.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.NewUploadPanel3))]
	public class NewUploadPanel3 : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			wx.Sizer boxSizer61 = new BoxSizer(Orientation.wxVERTICAL);
			boxSizer61.Add(Control.Controls["labelComment"].WxWidgetsControl);
			boxSizer61.Add(Control.Controls["textBoxComment"].WxWidgetsControl, 1, SizerFlags.wxEXPAND|SizerFlags.wxTOP, 10);
			
			wx.Sizer boxSizer62 = new BoxSizer(Orientation.wxHORIZONTAL);
			boxSizer62.Add(Control.Controls["labelAuthor"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			// Only the author box has proportion 1, so it takes the row's spare width while the
			// label and check box keep their natural size, 10 pixels apart.
			boxSizer62.Add(Control.Controls["textBoxAuthor"].WxWidgetsControl, 1, SizerFlags.wxEXPAND);
			boxSizer62.Add(Control.Controls["checkBoxSignature"].WxWidgetsControl, 0, SizerFlags.wxLEFT, 10);
			
			boxSizer61.Add(boxSizer62, 0, SizerFlags.wxEXPAND|SizerFlags.wxTOP, 10);
			Control.WxWidgetsControl.Sizer = boxSizer61;
		}
		#endregion
	}
}
