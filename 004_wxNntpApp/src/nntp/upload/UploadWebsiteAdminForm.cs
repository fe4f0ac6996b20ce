/*
 * Adds the toolbar at natural size, then the table, which fills the remaining space, to the sizer
 * the form already has.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.UploadWebsiteAdminForm))]
	public class UploadWebsiteAdminForm : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			wx.Sizer boxSizer3 = Control.WxWidgetsControl.Sizer;
			boxSizer3.Add(Control.Controls["toolbar"].WxWidgetsControl);
			boxSizer3.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxEXPAND);
		}
		#endregion
		
	}
}
