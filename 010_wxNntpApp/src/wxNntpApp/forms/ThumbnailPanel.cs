/*
 * Stacks the thumbnail panel's image button bar, a row of date links, a paging row and the
 * thumbnail control in the panel's sizer, then assigns that sizer back to the control.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;

using NntpApp.thumbnail;

namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.thumbnail.ThumbnailPanel))]
  public class ThumbnailPanel : ILayout
  {
    public void Layout(Control Control)
    {
      /* migrate panel layout into actual control */
      wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
   
      sizer.Add(Control.Controls["imageButtonBar1"].WxWidgetsControl);
      
      wx.Sizer sizerHorizontal = new BoxSizer(Orientation.wxHORIZONTAL);
      sizerHorizontal.Add(Control.Controls["label2"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);
      sizerHorizontal.Add(Control.Controls["linkListDate"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
      // Small top borders, 3 pixels here and 2 for the paging row, keep the two link rows apart.
      sizer.Add(sizerHorizontal, 0, SizerFlags.wxTOP, 3);

      sizerHorizontal = new BoxSizer(Orientation.wxHORIZONTAL);
      sizerHorizontal.Add(Control.Controls["navigationButtons"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
      sizerHorizontal.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);
      sizerHorizontal.Add(Control.Controls["linkListPage"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
      sizer.Add(sizerHorizontal, 0, SizerFlags.wxTOP, 2);

      // The thumbnail control is the only item with proportion 1 and expand, so it takes all
      // remaining space; wxALL with border 0 adds no margin.
      sizer.Add(Control.Controls["thumbnailControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxGROW | SizerFlags.wxALL, 0);

      Control.WxWidgetsControl.Sizer = sizer;
    }
  }
}
