/*
 * Adds the log text box to the log control's existing sizer with proportion 1 and expand, so it
 * fills all available space.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.UploadLog))]
	public class UploadLog : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			wx.Sizer boxSizer39 = Control.WxWidgetsControl.Sizer;
			boxSizer39.Add(Control.Controls["textBoxLog"].WxWidgetsControl, 1, SizerFlags.wxEXPAND);
		}
		#endregion
	}
}
