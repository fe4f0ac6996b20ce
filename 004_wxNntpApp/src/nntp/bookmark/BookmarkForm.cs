/*
 * Customize the bookmark dialogs. The add dialog relies wholly on its DialogFitSimpleArrangement
 * base. The manager form replaces its sizer with a vertical one that holds the toolbar at natural
 * height above a links table taking all remaining space.
 */
using System.Windows.Forms.Customization;
using NntpCore;
using NntpApp.settings;

namespace wxNntpApp.nntp.bookmark
{
	[CustomizationAttribute(typeof(NntpApp.nntp.bookmark.BookmarkAddForm))]
	public class BookmarkAddForm : System.Windows.Forms.Customization.SimpleArrangement.DialogFitSimpleArrangement
	{
		public BookmarkAddForm()
		{
		}
	}

	[CustomizationAttribute(typeof(NntpApp.nntp.bookmark.BookmarkManagerForm))]
	public class BookmarkManagerForm : ILayout
	{
		public BookmarkManagerForm()
		{
		}

		public void Layout(System.Windows.Forms.Control Control)
		{
			System.Windows.Forms.Control toolbar = Control.FindControl("toolbar");
			System.Windows.Forms.Control tableLinks = Control.FindControl("tableLinks");
			wx.Sizer sizer = new wx.BoxSizer(wx.Orientation.wxVERTICAL);
			sizer.Add(toolbar.WxWidgetsControl, 0, wx.SizerFlags.wxEXPAND, 0);
			sizer.Add(tableLinks.WxWidgetsControl, 1, wx.SizerFlags.wxEXPAND, 0);
			Control.WxWidgetsControl.Sizer = sizer;
		}
	}
}
