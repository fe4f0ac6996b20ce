/*
 * Gives the my-uploads panel a new vertical sizer that holds only the uploads table, which takes
 * all of the panel's height and width.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.MyUploadsPanel))]
	public class MyUploadsPanel : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			wx.Sizer boxSizer79 = new BoxSizer(Orientation.wxVERTICAL);
			boxSizer79.Add(Control.Controls["tableUploads"].WxWidgetsControl, 1, SizerFlags.wxEXPAND);
			Control.WxWidgetsControl.Sizer = boxSizer79;			
		}
		#endregion
	}
}
