/*
 * Arranges the scheduler edit dialog and the scheduler list dialog on top of
 * DialogFitSimpleArrangement, overriding only the rows and flags that differ from its defaults.
 * The edit dialog keeps one grid sizer in a property across calls to CreateRow: row 0 creates and
 * registers it, and row 1 adds its controls into that same grid. The list dialog makes its table
 * and the row at index 1 grow with the window.
 */
using System;
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using NntpApp.scheduler;
using System.Drawing;

namespace wxNntpApp.nntp
   {
   [CustomizationAttribute(typeof(NntpApp.scheduler.SchedulerEditForm))]
   public class SchedulerEditForm : SimpleArrangement.DialogFitSimpleArrangement
      {
      /// <summary>
      /// Shared between CreateRow calls; it is null until row 0 has run, so row 1 depends on row 0
      /// being processed first.
      /// </summary>
      wx.FlexGridSizer Sizer { get; set; }

      public SchedulerEditForm()
         {
         }

      protected override void CreateRow(Control BaseControl, SimpleArrangement.ControlList ControlList, int RowIndex)
         {
         switch (RowIndex)
            {
            case 0:
               // A 2 by 2 grid with 10-pixel gaps; row 0 fills the first two cells and row 1 the
               // last two, so rows 0 and 1 share aligned columns.
               Sizer = new wx.FlexGridSizer(2,2, 10, 10);

               Sizer.Add(ControlList.Get(0), 0, wx.SizerFlags.AlignCenter, 0);
               // Controls 1 and 2 of row 0 share one grid cell in a horizontal box, 10 pixels
               // apart.
               wx.Sizer tmpSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
               tmpSizer.Add(ControlList.Get(1), 0, wx.SizerFlags.Right, 10);
               tmpSizer.Add(ControlList.Get(2));
               Sizer.Add(tmpSizer);


               // Only the grid is registered as a row sizer, at index 0; row 1 adds no sizer of
               // its own.
               AddRowSizer(BaseControl, Sizer,0);
               break;
            case 1:
               Sizer.Add(ControlList.Get(0));
               Sizer.Add(ControlList.Get(1));
               break;
            default:
               // Rows from index 2 on use the inherited layout.
               base.CreateRow(BaseControl, ControlList, RowIndex);
               break;
            }
         }
      }

   [CustomizationAttribute(typeof(NntpApp.scheduler.SchedulerForm))]
   public class SchedulerFormCustomization : SimpleArrangement.DialogFitSimpleArrangement,IBeforeCreateControl
      {
      public SchedulerFormCustomization()
         {
         }

      public void BeforeCreateControl(Control Control)
         {
         Control TableControl = Control.FindControl("table");
         // Width -1 keeps the default width; the table starts 300 pixels tall.
         TableControl.InitialSize = new Size(-1,300);
         TableControl.RequiresMinHeight();
         Control.RequiresMinWidth();
         Control.RequiresMinHeight(); 
         }

      protected override SimpleArrangement.ArrangementFlags GetControlSizerFlags(Control Control, bool IsLastCell)
         {
         SimpleArrangement.ArrangementFlags Flags = base.GetControlSizerFlags(Control, IsLastCell);
         if (Control.Name=="table")
            {
            // The table alone gets proportion 1 and Expand, so inside its row it takes the extra
            // space and fills the cross direction.
            Flags.Proportion = 1;
            Flags.Flags |= wx.SizerFlags.Expand;
            }
         return Flags;
         }

      protected override SimpleArrangement.ArrangementFlags GetRowSizerFlags(int RowIndex)
         {
         SimpleArrangement.ArrangementFlags Flags = base.GetRowSizerFlags(RowIndex);
         // Row index 1 is the one row given proportion 1, so it takes the dialog's extra height.
         if (RowIndex==1)
            {
            Flags.Proportion = 1;
            Flags.Flags |= wx.SizerFlags.Expand;
            }
         return Flags;
         }
      }

   }
