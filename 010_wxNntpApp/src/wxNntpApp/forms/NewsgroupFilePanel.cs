/*
 * Stacks the file panel's article buttons bar, a paging row and a table in the panel's sizer. The
 * paging row holds navigation buttons, a page label and page links. Only the table has proportion
 * 1, so it alone takes the leftover height.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;

using NntpApp.forms;
namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.forms.NewsgroupFilePanel))]
  public class NewsgroupFilePanel : ILayout
  {
    public void Layout(Control Control)
    {
      wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
      sizer.Add(Control.Controls["articleButtonsBar"].WxWidgetsControl);

      wx.Sizer sizerHorizontal = new BoxSizer(Orientation.wxHORIZONTAL);
      sizerHorizontal.Add(Control.Controls["navigationButtons"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
      sizerHorizontal.Add(Control.Controls["labelPage"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);
      sizerHorizontal.Add(Control.Controls["linkListPages"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL, 0);
      // The paging row's 10-pixel bottom border separates it from the table below.
      sizer.Add(sizerHorizontal, 0, SizerFlags.wxBOTTOM, 10);

      sizer.Add((Control.Controls["table"].WxWidgetsControl), 1, SizerFlags.wxEXPAND | SizerFlags.wxGROW, 0);

    }
  }
}
