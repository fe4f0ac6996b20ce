/*
 * Adjusts the simple row arrangement for the search form. A stretch spacer is placed just before
 * the search button to take up the free space ahead of it, and rows 1 and 2 get wxEXPAND added to
 * the base flags.
 */
using System;
using System.Windows.Forms;
using wx;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using wxForm = wx.Window;

namespace wxNntpApp.forms
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.forms.GoogleSearchForm))]
	public class GoogleSearchForm : FitSimpleArrangement
	{
		public GoogleSearchForm()
			: base()
			{ }

		protected override void AddControl(Sizer RowSizer, Control Control, bool IsLastCell)
			{
			if (Control.Name == "buttonSearch")
				RowSizer.AddStretchSpacer(1);

			base.AddControl(RowSizer, Control, IsLastCell);
			}

		protected override ArrangementFlags GetRowSizerFlags(int RowIndex)
			{
			ArrangementFlags flags = base.GetRowSizerFlags(RowIndex);
			if (RowIndex == 1 || RowIndex == 2)
				flags.Flags |= SizerFlags.wxEXPAND;
			return flags;
			}
	}
}
