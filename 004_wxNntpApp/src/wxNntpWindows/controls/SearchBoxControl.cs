/*
 * Builds the search box. Before creation it sets minimum size requirements and forces the search
 * text box to a single line. Layout places the frame in the control's sizer with a 2 px border. It
 * then centres one row, holding the category combo box, the text box and the search button,
 * vertically inside the frame.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;

namespace wxNntpWindows.controls
{
    [CustomizationAttribute(typeof(ZalraDor.forms.SearchBoxControl))]
    public class SearchBoxControl : IBeforeCreateControl, ILayout
    {
        public void BeforeCreateControl(Control Control)
        {
            Control.RequiresMinHeight(); 
            Control.RequiresMinWidth();
            ((TextBox)Control.FindControl("textBoxSearch")).Multiline = false;
        }

        public void Layout(Control Control)
        {
            Control xFrame = Control.Controls["xFrameControl"];
            
            // The text box's minimum size is taken from the outer control's default size.
            xFrame.Controls["textBoxSearch"].WxWidgetsControl.MinSize = Control.DefaultSize;

            Control.WxWidgetsControl.Sizer.Add(xFrame.WxWidgetsControl, 1,
                SizerFlags.wxALL | SizerFlags.wxEXPAND,2);
            
            Sizer layoutSizer = new BoxSizer(Orientation.wxVERTICAL);
            // Equal 1x1 spacers at proportion 1 go above and below the row, splitting the spare
            // height evenly so the row sits centred vertically.
            layoutSizer.Add(1, 1, 1, 0);

            Sizer horSizer = new BoxSizer(Orientation.wxHORIZONTAL);

            xFrame.WxWidgetsControl.Sizer = layoutSizer;
            horSizer.Add(xFrame.Controls["comboBoxCategory"].WxWidgetsControl, 0,
                 SizerFlags.wxRIGHT, 10);

            horSizer.Add(xFrame.Controls["textBoxSearch"].WxWidgetsControl, 0,
                SizerFlags.wxGROW | SizerFlags.wxRIGHT, 10);

            horSizer.Add(xFrame.Controls["searchButton"].WxWidgetsControl);

            // The row keeps its natural height and gets 10 px on the left and right inside the
            // frame.
            layoutSizer.Add(horSizer, 0, SizerFlags.wxLEFT |
                SizerFlags.wxRIGHT, 10);
            layoutSizer.Add(1, 1, 1, 0);
        }            
    }
}
