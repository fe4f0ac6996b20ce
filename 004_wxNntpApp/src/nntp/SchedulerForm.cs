/*
 * Adjusts the scheduler form's last-row arrangement so that the control named "table" and the
 * second row take up extra space. Both overrides start from the base class's flags and only add
 * proportion 1 plus expand. Every other control and row keeps whatever the base decides. The
 * spacer control is named as "buttonOK".
 */
using System;

namespace wxNntpApp.nntp
{
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.scheduler.SchedulerForm) )]
	public class SchedulerForm : System.Windows.Forms.Customization.SimpleArrangement.LastRowArrangement, System.Windows.Forms.Customization.IBeforeCreateControl
	{
		public SchedulerForm()
		{
		}

		protected override string SpacerControl
		{
			get { return "buttonOK"; }
		}

		protected override System.Windows.Forms.Customization.SimpleArrangement.ArrangementFlags GetControlSizerFlags( System.Windows.Forms.Control Control, bool IsLastCell )
		{
			System.Windows.Forms.Customization.SimpleArrangement.ArrangementFlags flags = base.GetControlSizerFlags( Control, IsLastCell );
			// The match is on the exact control name; renaming the table in the designer silently
			// drops its stretching.
			if( Control.Name == "table" )
			{
				flags.Proportion = 1;
				flags.Flags |= wx.SizerFlags.eEXPAND;
			}
			return flags;
		}

		protected override System.Windows.Forms.Customization.SimpleArrangement.ArrangementFlags GetRowSizerFlags( int RowIndex )
		{
			System.Windows.Forms.Customization.SimpleArrangement.ArrangementFlags flags = base.GetRowSizerFlags( RowIndex );
			// Row indices start at 0, so this is the second row, the one that holds the table.
			if( RowIndex == 1 )
			{
				flags.Proportion = 1;
				flags.Flags |= wx.SizerFlags.eEXPAND;
			}
			return flags;
		}
	}
}
