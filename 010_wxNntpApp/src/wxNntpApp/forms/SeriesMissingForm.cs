/*
 * Builds the dialog in the root content pane's sizer as a heading label, a table that takes all
 * spare height, and an OK button aligned right beneath it with a 10-pixel border all round.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;
using NntpApp.forms;

namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.forms.SeriesMissingForm))]
  public class SeriesMissingForm : ILayout
  {
    public void Layout(Control Control)
    {
      wx.Sizer sizer = Control.WxWidgetsControl.RootContentPane.Sizer;
      sizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);

      sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxGROW | SizerFlags.wxALIGN_TOP | SizerFlags.wxTOP | SizerFlags.wxRIGHT | SizerFlags.wxLEFT, 10);

      sizer.Add(Control.Controls["buttonOK"].WxWidgetsControl, 0, SizerFlags.wxALIGN_RIGHT | SizerFlags.wxALL, 10);
    }
  }
}
