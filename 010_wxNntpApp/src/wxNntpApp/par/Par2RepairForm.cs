/*
 * Stacks the repair dialog's table, progress bar and two info labels in the root content pane's
 * sizer, then adds a right-aligned row of four buttons. Only the table has proportion 1, so it
 * alone grows with the window.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using NntpApp.par;

namespace wxNntpApp.par
   {
   [CustomizationAttribute(typeof(NntpApp.par.Par2RepairForm))]
   public class Par2RepairForm :ILayout
      {
      public Par2RepairForm()
         {
         }

      public void Layout(Control Control)
         {
         wx.Sizer Sizer = Control.WxWidgetsControl.RootContentPane.Sizer;
         Sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);
         Sizer.Add(Control.Controls["progressBar"].WxWidgetsControl, 0, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);
         Sizer.Add(Control.Controls["labelInfo1"].WxWidgetsControl, 0, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);
         Sizer.Add(Control.Controls["labelInfo2"].WxWidgetsControl, 0, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);

         wx.Sizer ButtonSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         // Each button but the last has a 10-pixel right border, so Cancel ends flush with the
         // row.
         ButtonSizer.Add(Control.Controls["buttonAutoDownload"].WxWidgetsControl, 0, wx.SizerFlags.Right  | wx.SizerFlags.AlignTop, 10);
         ButtonSizer.Add(Control.Controls["buttonFindMore"].WxWidgetsControl, 0, wx.SizerFlags.Right  | wx.SizerFlags.AlignTop, 10);
         ButtonSizer.Add(Control.Controls["buttonRepair"].WxWidgetsControl, 0, wx.SizerFlags.Right  | wx.SizerFlags.AlignTop, 10);
         ButtonSizer.Add(Control.Controls["buttonCancel"].WxWidgetsControl);
         // AlignRight keeps the button row at its natural width against the right edge rather than
         // stretching it.
         Sizer.Add(ButtonSizer, 0, wx.SizerFlags.Bottom | wx.SizerFlags.AlignRight | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);


         
         }
      }
   }
