/*
 * Lays out three admin forms by placing their named child controls' wx widgets into each form's
 * existing root content pane sizer. Each Layout looks children up by the name string, so renaming
 * a control on the form side also requires changing it here. Rows of small controls go into
 * horizontal box sizers with proportion 0, so they keep their natural size. The table gets
 * proportion 1, so it takes the extra space along the root sizer's axis. Right-side borders set
 * the spacing: 10 separates neighbours, 20 separates groups, and the last item in a row has none
 * so the row ends flush.
 */
using NntpApp.admin;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using System.Windows.Forms;

namespace wxNntpApp.admin
{
	/// <summary>
	/// The Customization attribute ties this layout to the action log form; the filter row is laid
	/// out above the table.
	/// </summary>
	[Customization(typeof(NntpApp.admin.ActionLogForm))]
	public class ActionLogForm: ILayout
	{
		public void Layout(Control Control)
		{
			wx.Sizer Sizer = Control.WxWidgetsControl.RootContentPane.Sizer;

			wx.Sizer FilterSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
			FilterSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 10);
			FilterSizer.Add(Control.Controls["comboBoxFilterType"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 20);
			FilterSizer.Add(Control.Controls["label2"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 10);
			FilterSizer.Add(Control.Controls["textBoxSearch"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 10);
			FilterSizer.Add(Control.Controls["buttonResetSearch"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 20);
			FilterSizer.Add(Control.Controls["buttonLinks"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 20);
			FilterSizer.Add(Control.Controls["checkBoxActive"].WxWidgetsControl, 0, wx.SizerFlags.Center);

			// Top, Left and Right borders only: the table below supplies its own border on all
			// sides, so the gap between them comes from the table's top border.
			Sizer.Add(FilterSizer, 0, wx.SizerFlags.Top | wx.SizerFlags.Right | wx.SizerFlags.Left, 10);
			Sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.All, 10);
		}
	}

	/// <summary>
	/// Lays out a search row, an info table and a row of account action buttons in that vertical
	/// order.
	/// </summary>
	[Customization(typeof(NntpApp.admin.AdminAccountForm))]
	public class AdminAccountForm: ILayout
	{
		public void Layout(Control Control)
		{
			wx.Sizer Sizer = Control.WxWidgetsControl.RootContentPane.Sizer;

			wx.Sizer SearchSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
			SearchSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 10);
			SearchSizer.Add(Control.Controls["textBoxLogin"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 10);
			SearchSizer.Add(Control.Controls["buttonQuery"].WxWidgetsControl, 0, wx.SizerFlags.Center);

			Sizer.Add(SearchSizer, 0, wx.SizerFlags.Top | wx.SizerFlags.Right | wx.SizerFlags.Left, 10);
			// The table has no bottom border because the button row below adds a 10-pixel border
			// on all sides, which already separates them.
			Sizer.Add(Control.Controls["tableInfo"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.Top | wx.SizerFlags.Left | wx.SizerFlags.Right, 10);

			wx.Sizer LowerSizer = new wx.BoxSizer(wx.Orientation.Horizontal);

			LowerSizer.Add(Control.Controls["buttonRemoveCommentBan"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 10);
			LowerSizer.Add(Control.Controls["buttonRemoveChatBan"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 10);
			LowerSizer.Add(Control.Controls["buttonToggleUpload"].WxWidgetsControl, 0, wx.SizerFlags.Center);

			Sizer.Add(LowerSizer, 0, wx.SizerFlags.All, 10);
		}
	}

	[Customization(typeof(NntpApp.admin.ProviderInfoForm))]
	public class ProviderInfoForm: ILayout
	{
		/// <summary>
		/// Appends the table first and the button row second, so the table sits above the reload
		/// and download controls.
		/// </summary>
		public void Layout(Control Control)
		{
			wx.Sizer Sizer = Control.WxWidgetsControl.RootContentPane.Sizer;

			// Proportion 1 with Expand lets the table grow with the window, while the button row
			// added below stays at its natural height.
			Sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.Top | wx.SizerFlags.Left | wx.SizerFlags.Right, 10);

			wx.Sizer LowerSizer = new wx.BoxSizer(wx.Orientation.Horizontal);

			LowerSizer.Add(Control.Controls["buttonReload"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 10);
			LowerSizer.Add(Control.Controls["buttonResetDL"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 20);
			LowerSizer.Add(Control.Controls["checkBoxPipelining"].WxWidgetsControl, 0, wx.SizerFlags.Right | wx.SizerFlags.Center, 20);
			LowerSizer.Add(Control.Controls["labelInfo"].WxWidgetsControl, 0, wx.SizerFlags.Center);

			Sizer.Add(LowerSizer, 0, wx.SizerFlags.All, 10);
		}
	}
}
