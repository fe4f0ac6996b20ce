/*
 * Lays out the account wizard dialog so that rows 1 and 2 share one flex grid sizer, and gives
 * every other row its own horizontal box sizer. GetRowSizer creates the grid when row 1 is
 * requested and returns that same grid for row 2. AddRowSizer skips row 2 so the shared grid is
 * attached only once. Row 1 must therefore be requested before row 2.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using wx;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.AccountWizardForm))]
    public class AccountWizardForm : DialogFitSimpleArrangement
    {
        public AccountWizardForm()
        {
        }

        private Sizer FlexGridSizer { get; set; }

        protected override wx.Sizer GetRowSizer(int RowIndex)
        {
            switch (RowIndex)
            {
                case 1:
                    // The arguments are 2 rows, 3 columns, a vertical gap of 10 and a horizontal
                    // gap of 0.
                    FlexGridSizer = new FlexGridSizer(2, 3, 10, 0);
                    return FlexGridSizer;
                case 2:
                    return FlexGridSizer;
                default:
                    return new BoxSizer(Orientation.wxHORIZONTAL);
            }
        }
        protected override void AddRowSizer(Control BaseControl, wx.Sizer RowSizer, int RowIndex)
        {
            if (RowIndex == 2)
            {
                return;
            }
            base.AddRowSizer(BaseControl, RowSizer, RowIndex);
        }
    }
}
