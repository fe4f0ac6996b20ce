/*
 * Arranges the proxy settings tab so that rows 2–3 share one three-column grid and rows 5–6 share
 * one two-column grid, while every other row gets its own horizontal box. GetRowSizer and
 * AddRowSizer work as a pair. The first row of each pair creates the grid and registers it, and
 * the second row gets the same grid, which AddRowSizer then skips so it is not added twice.
 */
namespace wxNntpApp.nntp.config
{
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.config.ConfigTabProxy) )]
	public class ConfigTabProxy : ConfigTabGeneric
	{
		public ConfigTabProxy()
		{
		}

		protected override wx.Sizer GetRowSizer( int RowIndex )
		{
			switch( RowIndex )
			{
				case 2:
					FlexGridSizer = new wx.FlexGridSizer( 2, 3, 10, 0 );
					return FlexGridSizer;

				case 3:
					// A zero-size spacer fills row 3's first cell, so its controls start in the
					// second column.
					FlexGridSizer.Add( 0, 0 );
					return FlexGridSizer;

				case 5:
					FlexGridSizer = new wx.FlexGridSizer( 2, 2, 10, 0 );
					return FlexGridSizer;

				case 6:
					return FlexGridSizer;
			}

			return new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
		}

		protected override void AddRowSizer( System.Windows.Forms.Control BaseControl, wx.Sizer RowSizer, int RowIndex )
		{
			if( RowIndex == 3 || RowIndex == 6 )
			{
				return;
			}
			base.AddRowSizer( BaseControl, RowSizer, RowIndex );
		}

		/// <summary>
		/// Holds the grid most recently made by row 2 or row 5. Rows 3 and 6 depend on being asked
		/// for after them.
		/// </summary>
		private wx.Sizer FlexGridSizer { get; set; }

		public override void AfterCreateWxWidgetsControl( System.Windows.Forms.Control Control )
		{
			// do not call in Options-Button dialog
			System.Windows.Forms.Control control = Control.TopLevelControl;
			// Only when the tab sits inside the settings form is it added to its parent's sizer
			// and hooked for refitting.
			if( control is NntpApp.nntp.config.ConfigForm )
			{
				base.AfterCreateWxWidgetsControl( Control );
			}
		}
	}
}
