/*
 * Customizes the two bookmark forms. The add form relies entirely on the arrangement it inherits.
 * The manager form builds its own vertical sizer holding the toolbar and the links table.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using System.Windows.Forms;

namespace wxNntpApp.bookmark
{
	[Customization(typeof(NntpApp.bookmark.BookmarkAddForm))]
	public class BookmarkAddForm : DialogFitSimpleArrangement
	{
	}

	[Customization(typeof(NntpApp.bookmark.BookmarkManagerForm))]
	public class BookmarkManagerFormCustomization: ILayout
	{
		public void Layout(Control Control)
		{
			Control Toolbar = Control.FindControl("toolbar");
			Control Table = Control.FindControl("tableLinks");

			wx.Sizer Sizer = new wx.BoxSizer(wx.Orientation.Vertical);
			// The toolbar has proportion 0, so it keeps its height, while the table's proportion 1
			// gives it all remaining vertical space.
			Sizer.Add(Toolbar.WxWidgetsControl, 0, wx.SizerFlags.Expand | wx.SizerFlags.Left, 10);
			Sizer.Add(Table.WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.Bottom | wx.SizerFlags.Right | wx.SizerFlags.Left, 10);
			// Assigning a new sizer replaces whatever the root pane held, instead of appending to
			// it as the admin layouts do.
			Control.WxWidgetsControl.RootContentPane.Sizer = Sizer;
		}
	}
}
