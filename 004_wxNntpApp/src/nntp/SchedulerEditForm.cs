/*
 * Lays out the scheduler edit dialog on the dialog-fitting simple arrangement, but builds its
 * first two rows by hand as one shared two-column grid. Row 0 creates the grid, fills its first
 * row and registers it with the dialog. Row 1 only appends two more controls to that same grid.
 * Row 0 must therefore be created before row 1. Every later row falls back to the base
 * arrangement.
 */
namespace wxNntpApp.nntp
{
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.scheduler.SchedulerEditForm) )]
	public class SchedulerEditForm : System.Windows.Forms.Customization.SimpleArrangement.DialogFitSimpleArrangement
	{
		public SchedulerEditForm()
		{
		}

		/// <summary>
		/// Grid created for row 0 and reused by row 1. It stays null until row 0 has run, so a row
		/// 1 call before that would fail.
		/// </summary>
		private wx.FlexGridSizer Sizer { get; set; }

		protected override void CreateRow( System.Windows.Forms.Control BaseControl, System.Windows.Forms.Customization.SimpleArrangement.ControlList ControlList, int RowIndex )
		{
			switch( RowIndex )
			{
				case 0:
					// A 2×2 grid with 10 px gaps: row 0 fills its first row, a label cell and a
					// box cell; row 1's two controls fill the second row.
					Sizer = new wx.FlexGridSizer( 2, 2, 10, 10 );
					Sizer.Add( ControlList.Get( 0 ), 0, wx.SizerFlags.eALIGN_CENTER_VERTICAL, 0 );
					// Controls 1 and 2 share one grid cell side by side, 10 px apart.
					wx.Sizer sizer = new wx.BoxSizer( wx.Orientation.eHORIZONTAL );
					sizer.Add( ControlList.Get( 1 ), 0, wx.SizerFlags.eRIGHT, 10 );
					sizer.Add( ControlList.Get( 2 ) );
					Sizer.Add( sizer );
					// Only row 0 registers the grid; row 1 adds into the already registered sizer,
					// so it is not added twice.
					AddRowSizer( BaseControl, (wx.Sizer)Sizer, RowIndex+0 );
					break;

				case 1:
					Sizer.Add( ControlList.Get( 0 ) );
					Sizer.Add( ControlList.Get( 1 ) );
					break;

				default:
					base.CreateRow( BaseControl, ControlList, RowIndex );
					break;
			}
		}
	}
}
