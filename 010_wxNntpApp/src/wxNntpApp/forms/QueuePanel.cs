/*
 * Lays out the queue panel as a full-width header row above a table in the panel's sizer. The
 * before-create hook only looks the table up.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;
using NntpApp.forms;
using NntpApp.controls;

namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.forms.QueuePanel))]
  public class QueuePanel : ILayout, IBeforeCreateControl
  {
    public void BeforeCreateControl(Control Control)
    {
      TableTask list=Control.Controls["table"] as TableTask;
    }

    public void Layout(Control Control)
    {
      wx.Sizer sizer = Control.WxWidgetsControl.Sizer;

      wx.Sizer sizerH = new wx.BoxSizer(Orientation.wxHORIZONTAL);
      sizerH.Add(Control.Controls["toolbar"].WxWidgetsControl);
      // Because the header row is added with wxEXPAND, this stretch spacer takes the spare width
      // and pushes labelInfo to the right edge.
      sizerH.AddStretchSpacer();
      sizerH.Add(Control.Controls["labelInfo"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);

      sizer.Add(sizerH, 0, SizerFlags.wxEXPAND | SizerFlags.wxALIGN_TOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);
      // With proportion 1 the table takes the remaining height; it has a 10-pixel border at the
      // left, right and bottom but none on top.
      sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxGROW | SizerFlags.wxALIGN_TOP | SizerFlags.wxBOTTOM | SizerFlags.wxRIGHT | SizerFlags.wxLEFT, 10);
    }
  }
}
