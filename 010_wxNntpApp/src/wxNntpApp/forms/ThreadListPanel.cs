/*
 * Lays out the thread list panel as a full-width filter row above a table that fills the remaining
 * height. The row holds the toolbar on the left, then after a stretch spacer two check boxes, a
 * label, the find box and a reset button.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;

using NntpApp.forms;
namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.forms.ThreadListPanel))]
  public class ThreadListPanel : ILayout
  {
    public void Layout(Control Control)
    {
      wx.Sizer sizer = Control.WxWidgetsControl.Sizer;

      // add generic filtering menu / search / and so on
      wx.Sizer sizerHorizontal = new BoxSizer(Orientation.wxHORIZONTAL);
      sizerHorizontal.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
      // Because the row is added with wxEXPAND, this spacer absorbs the spare width and pushes the
      // filter controls to the right edge.
      sizerHorizontal.AddStretchSpacer();
      sizerHorizontal.Add(Control.Controls["chkOnlyFiles"].WxWidgetsControl, 0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, 10);
      sizerHorizontal.Add(Control.Controls["chkOnlyNew"].WxWidgetsControl, 0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, 10);
      sizerHorizontal.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, 10);
      sizerHorizontal.Add(Control.Controls["find"].WxWidgetsControl, 0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, 10);
      sizerHorizontal.Add(Control.Controls["resetSearchButton"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL, 0);

      sizer.Add(sizerHorizontal, 0, SizerFlags.wxEXPAND, 0);
      
      // The border is 0, so wxLEFT and wxRIGHT add no margin and the table spans the panel edge to
      // edge.
      sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxGROW | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 0);
    }
  }
}
