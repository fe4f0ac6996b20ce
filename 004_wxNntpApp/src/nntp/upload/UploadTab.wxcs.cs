/*
 * Builds a new vertical sizer for the upload tab, with the toolbar on top and three panels below.
 * It then installs that sizer as the tab's sizer, replacing whatever sizer the tab had.
 */
namespace wxNntpApp.nntp.upload
{
    using System.Windows.Forms;
    using wx;
    using NntpApp.nntp.upload;
    using System.Windows.Forms.Customization;
    
    
    [Customization(typeof(global::NntpApp.nntp.upload.UploadTab))]
    public class UploadTab : ILayout
    {
        
        public UploadTab()
        {
        }
        
        public void Layout(System.Windows.Forms.Control Control)
        {
            global::wx.Sizer sizer1 = new BoxSizer(Orientation.Vertical);
            global::wx.Sizer sizer2 = new BoxSizer(Orientation.Horizontal);
            // The 10-pixel spacer indents the toolbar from the left edge.
            sizer2.AddSpacer(10);
            sizer2.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, SizerFlags.Expand, 0);
            sizer1.Add(sizer2);
            // All three panels share these flags and a 10-pixel border on the right, bottom and
            // left. With proportion 1 each, they split the spare height equally.
            SizerFlags spacer = SizerFlags.Right|SizerFlags.Bottom|SizerFlags.Left|SizerFlags.Expand;
            int height = 10;
            sizer1.Add(Control.Controls["myUploadsPanel"].WxWidgetsControl, 1, spacer, height);
            sizer1.Add(Control.Controls["browseUploadsPanel"].WxWidgetsControl, 1, spacer, height);
            sizer1.Add(Control.Controls["uploadAdminPanel"].WxWidgetsControl, 1, spacer, height);
            Control.WxWidgetsControl.Sizer = sizer1;
        }
    }
}
