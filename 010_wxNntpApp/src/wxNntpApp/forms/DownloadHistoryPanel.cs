/*
 * Lays out the download history panel in the panel's own sizer, from top to bottom: the toolbar, a
 * row of search controls, and a table that takes all remaining space.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;

using NntpApp.forms;
namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.forms.DownloadHistoryPanel))]
  public class DownloadHistoryPanel : ILayout
  {
   
    public void Layout(Control Control)
    {
      wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
   
      sizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);

      // add search filter / only new checkbox
      wx.Sizer sizerHorizontal = new BoxSizer(Orientation.wxHORIZONTAL);
     
      // The search row puts its four controls side by side and centres them vertically, with
      // 10-pixel gaps and a wider 20-pixel gap before the only-new check box.
      sizerHorizontal.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, 10);
      sizerHorizontal.Add(Control.Controls["textSearch"].WxWidgetsControl, 0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, 10);
      sizerHorizontal.Add(Control.Controls["closeButton"].WxWidgetsControl, 0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, 20);
      sizerHorizontal.Add(Control.Controls["checkOnlyNew"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL, 0);

      sizer.Add(sizerHorizontal, 0, SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);
      // Proportion 1 plus wxEXPAND lets the table absorb whatever height the toolbar and search
      // row leave, with a 10-pixel margin on every side.
      sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxGROW | SizerFlags.wxALIGN_TOP | SizerFlags.wxTOP | SizerFlags.wxBOTTOM | SizerFlags.wxRIGHT | SizerFlags.wxLEFT, 10);
    }

  }
}
