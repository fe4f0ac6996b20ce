/*
 * Arranges the server settings tab so that rows 2 and 3 share one two-column grid, and every other
 * row gets its own horizontal box. Row 2 creates and registers the grid. Row 3 gets the same grid,
 * and AddRowSizer skips it so it is not registered twice. Row 2 must therefore be asked for before
 * row 3.
 */
namespace wxNntpApp.nntp.config
{
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.config.ConfigTabServer) )]
	public class ConfigTabServer : ConfigTabGeneric
	{
		public ConfigTabServer()
		{
		}

		protected override wx.Sizer GetRowSizer( int RowIndex )
		{
			switch( RowIndex )
			{
				case 2:
					FlexGridSizer = new wx.FlexGridSizer( 2, 2, 10, 0 );
					return FlexGridSizer;

				case 3:
					return FlexGridSizer;
			}

			return new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
		}

		protected override void AddRowSizer( System.Windows.Forms.Control BaseControl, wx.Sizer RowSizer, int RowIndex )
		{
			if( RowIndex == 3 )
			{
				return;
			}
			base.AddRowSizer( BaseControl, RowSizer, RowIndex );
		}

		private wx.Sizer FlexGridSizer { get; set; }
	}
}
