/*
 * Lays out the uploads list in the control's existing sizer, top to bottom: the toolbar, a
 * navigation row and the uploads table. The table alone has proportion 1 and takes the remaining
 * space.
 */
using System.Windows.Forms.Customization;
using ZalraDor.upload;
using wx;
using System.Windows.Forms;

namespace wxNntpApp.nntp.upload
{
    [CustomizationAttribute(typeof(ZalraDor.upload.BrowseUploadsListPanel))]
    public class BrowseUploadsListPanel : ILayout
    {
        public void Layout(Control Control)
        {
            Sizer mainSizer = Control.WxWidgetsControl.Sizer;
            
            // Added with default arguments, so the toolbar and the navigation row keep their
            // natural sizes.
            mainSizer.Add(Control.Controls["garnefenToolbar"].WxWidgetsControl);

            // Navigation row: the buttons, a 20 px gap, the page label, a 10 px gap, then the page
            // links, with the last two centred vertically.
            Sizer navigationSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            navigationSizer.Add(Control.Controls["navigationButtons"].WxWidgetsControl,
                    0, SizerFlags.wxRIGHT, 20);
            navigationSizer.Add(Control.Controls["labelPage"].WxWidgetsControl,
                    0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL ,10);
            navigationSizer.Add(Control.Controls["linkListPages"].WxWidgetsControl,
                    0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxEXPAND);

            mainSizer.Add(navigationSizer);

            mainSizer.Add(Control.Controls["tableUploads"].WxWidgetsControl,
                        1, SizerFlags.wxALL | SizerFlags.wxEXPAND, 0);
        }

       
    }

    
}
