/*
 * Lays out the second wizard page: a label above a horizontal split, with the category table on
 * the left and a search row plus newsgroup table on the right.
 */
namespace wxNntpApp.nntp.upload
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.upload.NewUploadPanel2))]
	public class NewUploadPanel2 : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			wx.Sizer boxSizer57 = new BoxSizer(Orientation.wxVERTICAL);
			boxSizer57.Add(Control.Controls["labelNewsgroup"].WxWidgetsControl, 0, SizerFlags.wxBOTTOM, 10);
			
			wx.Sizer boxSizer60 = new BoxSizer(Orientation.wxHORIZONTAL);
			boxSizer60.Add(Control.Controls["tableCategory"].WxWidgetsControl, 1, SizerFlags.wxEXPAND|SizerFlags.wxRIGHT, 10);
			
			wx.Sizer boxSizer59 = new BoxSizer(Orientation.wxVERTICAL);
			
			wx.Sizer boxSizer58 = new BoxSizer(Orientation.wxHORIZONTAL);
			boxSizer58.Add(Control.Controls["labelSearch"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			// Proportion 0 in a horizontal row, so wxEXPAND only stretches the search box to the
			// row's height, not wider.
			boxSizer58.Add(Control.Controls["searchTextControl"].WxWidgetsControl, 0, SizerFlags.wxEXPAND);
			boxSizer59.Add(boxSizer58, 0, SizerFlags.wxEXPAND|SizerFlags.wxBOTTOM, 10);
			boxSizer59.Add(Control.Controls["tableNewsgroups"].WxWidgetsControl, 1, SizerFlags.wxEXPAND);
			
			// The table (proportion 1) and this column (proportion 2) share spare width 1:2; with
			// 300 spare pixels, the table gets 100 and the column gets 200.
			boxSizer60.Add(boxSizer59, 2, SizerFlags.wxEXPAND);
			boxSizer57.Add(boxSizer60, 1, SizerFlags.wxEXPAND);
			Control.WxWidgetsControl.Sizer = boxSizer57;
		}
		#endregion
	}
}
