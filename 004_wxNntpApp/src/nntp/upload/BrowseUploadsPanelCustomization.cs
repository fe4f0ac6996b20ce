/*
 * Turns the browse-uploads panel into two columns. The categories table, flagged for a minimum
 * width before creation, keeps its natural width on the left with a 10 px gap. A vertical column
 * holding the title and the switch panel takes the rest.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;
using ZalraDor.upload;

namespace wxNntpApp.nntp.upload
{
    [CustomizationAttribute(typeof(global::ZalraDor.upload.BrowseUploadsPanel))]
    public class BrowseUploadsPanelCustomization : IBeforeCreateControl, ILayout
    {
        public void BeforeCreateControl(Control Control)
        {
            Control.Controls["tableCategories"].RequiresMinWidth();
        }

        public void Layout(Control Control)
        {
            // The existing sizer is cast to BoxSizer and switched to horizontal; any other sizer
            // type makes the cast null, and the assignment then throws.
            Sizer mainSizer = Control.WxWidgetsControl.Sizer;
           
            (mainSizer as BoxSizer).Orientation = Orientation.wxHORIZONTAL;
            
            mainSizer.Add(Control.Controls["tableCategories"].WxWidgetsControl,
                0, SizerFlags.wxGROW | SizerFlags.wxRIGHT, 10);

            // The title keeps its natural height with 10 px below it, and the switch panel
            // stretches to fill the column.
            Sizer searchSizer = new BoxSizer(Orientation.wxVERTICAL);

            searchSizer.Add(Control.Controls["labelTitle"].WxWidgetsControl,
                 0, SizerFlags.wxBOTTOM, 10);
            searchSizer.Add(Control.Controls["browseUploadsSwitchPanel"].WxWidgetsControl,
                 1, SizerFlags.wxEXPAND);

            mainSizer.Add(searchSizer, 1, SizerFlags.wxEXPAND);
           
        }        
    }
}
