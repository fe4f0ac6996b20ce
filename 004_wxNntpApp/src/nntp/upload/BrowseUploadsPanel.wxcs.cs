/*
 * Lays out the upload browser as two side-by-side parts. On the left is a categories table of
 * natural width; the rest is a column with a title above a switch panel that takes all remaining
 * height.
 */
namespace wxNntpApp.nntp.upload
{
    using System.Windows.Forms;
    using wx;
    using NntpApp.nntp.upload;
    using System.Windows.Forms.Customization;
    
    
    [Customization(typeof(global::NntpApp.nntp.upload.BrowseUploadsPanel))]
    public class BrowseUploadsPanel : ILayout
    {
        
        public BrowseUploadsPanel()
        {
        }
        
        public void Layout(System.Windows.Forms.Control Control)
        {
            // The cast requires the existing sizer to be a BoxSizer. Its orientation is switched
            // to horizontal so the two parts sit side by side.
            global::wx.Sizer sizer1 = Control.WxWidgetsControl.Sizer;
            ((BoxSizer)sizer1).Orientation = global::wx.Orientation.Horizontal;
            sizer1.Add(Control.Controls["tableCategories"].WxWidgetsControl, 0, SizerFlags.Right|SizerFlags.Expand, 10);
            global::wx.Sizer sizer2 = new BoxSizer(Orientation.Vertical);
            sizer2.Add(Control.Controls["labelTitle"].WxWidgetsControl, 0, SizerFlags.Bottom, 10);
            sizer2.Add(Control.Controls["browseUploadsSwitchPanel"].WxWidgetsControl, 1, SizerFlags.Expand, 0);
            sizer1.Add(sizer2, 1, SizerFlags.Expand, 0);
        }
    }
}
