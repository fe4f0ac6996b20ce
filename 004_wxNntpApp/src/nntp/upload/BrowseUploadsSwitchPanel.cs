/*
 * Places the tab control into the sizer the switch panel already holds, with proportion 1 and
 * expand, so the tab control fills the panel.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.BrowseUploadsSwitchPanel))]
	public class BrowseUploadsSwitchPanel : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			Control.WxWidgetsControl.Sizer.Add(Control.Controls["tabControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND);	
		}
		#endregion
	}
}
