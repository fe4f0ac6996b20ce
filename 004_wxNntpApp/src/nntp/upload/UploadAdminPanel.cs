/*
 * Fills the sizer the admin panel already has: a filter and search row at natural width, then the
 * uploads table taking the remaining height.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.UploadAdminPanel))]
	public class UploadAdminPanel : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			// Relies on a sizer already being set on the panel before this runs; nothing here
			// creates one.
			wx.Sizer boxSizer1 = Control.WxWidgetsControl.Sizer;
			
			wx.Sizer boxSizer117 = new BoxSizer(Orientation.wxHORIZONTAL);
			boxSizer117.Add(Control.Controls["labelFilter"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxRIGHT, 10);
			boxSizer117.Add(Control.Controls["comboFilter"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxRIGHT, 20);
			boxSizer117.Add(Control.Controls["labelSearch"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxRIGHT, 10);
			boxSizer117.Add(Control.Controls["searchTextControl"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
			// Added with default arguments, the row keeps its natural size and neither stretches
			// nor expands.
			boxSizer1.Add(boxSizer117);

			boxSizer1.Add(Control.Controls["tableUploads"].WxWidgetsControl,
				1, SizerFlags.wxEXPAND|SizerFlags.wxTOP, 10);
		}
		#endregion
	}
}
