/*
 * Places configuration tabs into their top-level window's root sizer once their wx widget exists.
 * The proxy tab also reshapes its rows: it groups some rows into shared flex grid sizers, using
 * state kept between GetRowSizer calls. It is only placed when it belongs to a ConfigForm.
 */
using System;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.config;
using System.Windows.Forms;

namespace wxNntpAppCommon.config
{
	[Customization(typeof(ConfigTab))]
	public class ConfigTabCustomization : SimpleArrangement, IAfterCreateWxWidgetsControl
	{
		Control topLevelWindow;
		Control TopLevelWindow
		{
			get { return topLevelWindow; }
			set { topLevelWindow = value; }
		}

		public virtual void AfterCreateWxWidgetsControl(Control Control)
		{
			TopLevelWindow = Control.TopLevelControl;

			// Proportion 1 with Expand makes the tab fill the top-level window's root sizer;
			// SmartFit is then applied to the tab's own widget.
			TopLevelWindow.WxWidgetsControl.RootContentPane.Sizer.Add(Control.WxWidgetsControl, 1, wx.SizerFlags.Expand, 0);
			Control.VisibleChanged += new EventHandler(Control_VisibleChanged);
			Control.WxWidgetsControl.SmartFit ();
		}

		private void Control_VisibleChanged(object sender, EventArgs e)
		{
		}
	}

	[Customization(typeof(ConfigTabProxy))]
	public class ConfigTabProxyCustomization : ConfigTabCustomization
	{
		/// <summary>
		/// Holds the grid created for row 2 or row 5, so that the following row (3 or 6) can reuse
		/// it.
		/// </summary>
		wx.Sizer FlexGridSizer
		{
			get; set;
		}

		protected override wx.Sizer GetRowSizer(int RowIndex)
		{
			switch (RowIndex)
			{
				// FlexGridSizer(rows, cols, vgap, hgap): rows 2 and 3 share a 2-by-3 grid with 10
				// pixels between rows. Row 3 adds an empty 0x0 cell first. Row 3 depends on row 2
				// having run, because otherwise the property is unset.
				case 2: FlexGridSizer = new wx.FlexGridSizer(2, 3, 10, 0); return FlexGridSizer;
				case 3: FlexGridSizer.Add(0, 0); return FlexGridSizer;
				// Rows 5 and 6 share a 2-by-2 grid; row 6 returns it unchanged.
				case 5: FlexGridSizer = new wx.FlexGridSizer(2, 2, 10, 0); return FlexGridSizer;
				case 6: return FlexGridSizer;
				default: return new wx.BoxSizer(wx.Orientation.Horizontal);
			}
		}

		protected override void AddRowSizer(Control BaseControl, wx.Sizer RowSizer, int RowIndex)
		{
			// The shared grid is appended to the base control once, for the row that created it,
			// so appending it again for its second row is skipped.
			if (RowIndex == 3 || RowIndex == 6)
			{
				// Items already added
				return;
			}
			base.AddRowSizer(BaseControl, RowSizer, RowIndex);
		}

		public override void AfterCreateWxWidgetsControl(Control Control)
		{
			// A proxy tab hosted outside ConfigForm is not added to any root sizer and is not
			// fitted.
			if (Control.TopLevelControl is NntpApp.config.ConfigForm)
				base.AfterCreateWxWidgetsControl(Control);
		}
	}
}
