/*
 * Lays the thread panel out in its own sizer as the thread button bar, a paging row of navigation
 * buttons, page label and page links, and a table. The table alone takes proportion 1 and expands.
 * The before-create hook changes nothing.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;

using NntpApp.forms;
namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.forms.NewsgroupThreadPanel))]
  public class NewsgroupThreadPanel : IBeforeCreateControl, ILayout
  {
    public void BeforeCreateControl(Control Control)
    {
    }


    public void Layout(Control Control)
    {
      wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
      sizer.Add(Control.Controls["threadButtonBar"].WxWidgetsControl);

      wx.Sizer sizerHorizontal = new BoxSizer(Orientation.wxHORIZONTAL);
      sizerHorizontal.Add(Control.Controls["navigationButtons"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
      sizerHorizontal.Add(Control.Controls["labelPage"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);
      sizerHorizontal.Add(Control.Controls["linkListPages"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL, 0);
      // The border width is 0, so the wxBOTTOM flag adds no gap between the paging row and the
      // table.
      sizer.Add(sizerHorizontal, 0, SizerFlags.wxBOTTOM, 0);

      sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxGROW, 0);

    }

  }
}
