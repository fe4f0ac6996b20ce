/*
 * Lets the error diagnosis dialog grow on top of the stock dialog arrangement. Minimum width and
 * height are requested before creation. The first row and the panelFrame control get proportion 1
 * with expand. After the base layout, panelFrame gets its own vertical sizer so that its first
 * child stretches with it.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using wx;

using NntpApp.forms;
namespace wxNntpApp.forms
{
  [Customization(typeof(ErrorDiagnosisForm))]
  public class ErrorDiagnosisFormCustomization : DialogFitSimpleArrangement, IBeforeCreateControl
  {
    public void BeforeCreateControl(Control Control)
    {
      Control.RequiresMinWidth();
      Control.RequiresMinHeight();
    }

    public override void Layout(Control Control)
    {
      base.Layout(Control);

      Control panelFrame = Control.FindControl("panelFrame");
      panelFrame.WxWidgetsControl.Sizer = new wx.BoxSizer(Orientation.wxVERTICAL);
      // Only the first child of panelFrame is added; it fills the panel completely, with no
      // border.
      panelFrame.WxWidgetsControl.Sizer.Add(panelFrame.Controls[0].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxGROW, 0);
    }

    protected override ArrangementFlags GetControlSizerFlags(Control Control, bool IsLastCell)
    {
      if (Control.Name == "panelFrame")
      {
        return new ArrangementFlags { Proportion = 1, Flags = SizerFlags.wxEXPAND | SizerFlags.wxGROW };
      }
      else
      {
        return base.GetControlSizerFlags(Control, IsLastCell);
      }
    }

    protected override ArrangementFlags GetRowSizerFlags(int RowIndex)
    {
      ArrangementFlags flags = base.GetRowSizerFlags(RowIndex);
      // In this override, row 0 is the only row given proportion 1 and expand, so extra height
      // goes there while the other rows keep the base flags.
      if (RowIndex == 0)
      {
        flags.Proportion = 1;
        flags.Flags |= SizerFlags.wxEXPAND | SizerFlags.wxGROW;
      }
      return flags;
    }
  }
}
