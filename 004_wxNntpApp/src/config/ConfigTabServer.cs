/*
 * Adjusts the server config tab so that rows 2 and 3 share one FlexGridSizer, while every other
 * row gets its own horizontal box.
 */
using Nntp = NntpApp.nntp;
using System.Windows.Forms;
using wx = global::wx;
using controls = NntpApp.controls;
using System.Windows.Forms.Customization;
using wxNntpAppCommon.config;
using ZalraDor.config;

namespace wxNntpApp.config
{
    [CustomizationAttribute(typeof(ZalraDor.config.ConfigTabServer))]
    public class ConfigTabServer : ConfigTabCustomization
    {
        private wx.Sizer FlexGridSizer { get; set; }

        protected override wx.Sizer GetRowSizer(int RowIndex)
        {
            switch (RowIndex)
            {
                case 2:
                    // Row 2 creates a 2x2 grid with a 10px vertical and 0px horizontal gap and
                    // keeps it for row 3. Row 2 must be requested first, or row 3 gets null.
                    FlexGridSizer = new wx.FlexGridSizer(2, 2, 10, 0);
                    return FlexGridSizer;
                case 3:
                    return FlexGridSizer;
                default:
                    return new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
                
            }
        }       
        protected override void AddRowSizer(Control BaseControl, wx.Sizer RowSizer, int RowIndex)
        {
            switch (RowIndex)
            {
                // Row 3 goes into the grid that was already added for row 2, so it is not added a
                // second time.
                case 3:
                    return;   
            }
            
            base.AddRowSizer(BaseControl, RowSizer, RowIndex);
        }
    }
}
