/*
 * Puts the article list panel into the control's sizer with proportion 2, expand and a 10-pixel
 * border on all sides; it is the only item added.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;
using NntpApp.garnefen;


namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.garnefen.ThreadContentPanel))]
  public class ThreadContentPanel : ILayout
  {

    public void Layout(Control Control)
    {
      wx.Sizer sizer = Control.WxWidgetsControl.Sizer;

      sizer.Add(Control.Controls["articleListPanel"].WxWidgetsControl, 2, SizerFlags.wxEXPAND | SizerFlags.wxGROW | SizerFlags.wxALL, 10);
    }

  }
}
