/*
 * Lays out the update dialogs: the update download progress dialog and the release management
 * dialog are built by hand, and the new-version dialog uses the inherited
 * DialogFitSimpleArrangement layout. ReleaseManageForm first widens its table, its version column
 * and its window in BeforeCreateControl, and Layout then places a password row above a row holding
 * the table and a right-hand column of edit fields and buttons. Controls are fetched by name, so
 * each name here must match a control on the form.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using NntpApp.forms;

namespace wxNntpApp.nntp.update
   {
   [CustomizationAttribute(typeof(NntpApp.update.DownloadUpdateForm))]
   public class DownloadUpdateForm : ILayout
      {

      public DownloadUpdateForm()
         {
         }

      public void Layout(Control Control)
         {
         wx.Sizer Sizer = Control.WxWidgetsControl.RootContentPane.Sizer;

         Sizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);

         wx.Sizer ProgressSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         ProgressSizer.Add(Control.Controls["progressBar"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 10);
         // The percent label sits to the right of the bar, 10 pixels away.
         ProgressSizer.Add(Control.Controls["labelPercent"].WxWidgetsControl, 0, wx.SizerFlags.Expand | wx.SizerFlags.AlignCenter);
         // A 35-pixel minimum width gives the percent text a fixed floor so the row does not
         // narrow as the number changes; height -1 keeps the default.
         Control.Controls["labelPercent"].WxWidgetsControl.MinSize = new System.Drawing.Size(35, -1);
         Sizer.Add(ProgressSizer, 0, wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);

         // AlignRight moves the Cancel button to the right edge while it keeps its natural size.
         Sizer.Add(Control.Controls["buttonCancel"].WxWidgetsControl, 0, wx.SizerFlags.AlignRight | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top | wx.SizerFlags.Bottom, 10);
         // Fit sizes the window to the sizer's minimum once every item has been added, so it must
         // come after the last Add.
         Control.WxWidgetsControl.Fit();
         
         }
      }
   

   [CustomizationAttribute(typeof(NntpApp.update.NewVersionForm))]
   public class NewVersionFormCustomization : SimpleArrangement.DialogFitSimpleArrangement
      {
      public NewVersionFormCustomization()
         {
         }
      }


   [CustomizationAttribute(typeof(NntpApp.admin.ReleaseManageForm))]
   public class ReleaseManageForm :ILayout,IBeforeCreateControl
      {

      public ReleaseManageForm()
         {
         }

      public void BeforeCreateControl(Control Control)
         {			
         // Widens the table by 200 pixels; the window's client area gets the same 200 below so the
         // table still fits.
         Control.Controls["table"].Width += 200;
         // The control must be a TableUpdateVersionInfo: the as cast gives null otherwise, and the
         // next line would then throw.
         NntpApp.controls.TableUpdateVersionInfo Table = Control.Controls["table"] as NntpApp.controls.TableUpdateVersionInfo;
         // Doubles the version column, for example from 80 to 160 pixels.
         Table.GetColumn("version").Width *= 2;
         Control.ClientSize = new System.Drawing.Size(Control.ClientSize.Width + 200, Control.ClientSize.Height);
         }
      

      public void Layout(Control Control)
         {
         // dialog root sizer
         wx.Sizer Sizer = Control.WxWidgetsControl.RootContentPane.Sizer;

         wx.Sizer PasswordSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         PasswordSizer.Add(Control.Controls["labelPassword"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 10);
         PasswordSizer.Add(Control.Controls["textBoxPassword"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 10);
         PasswordSizer.Add(Control.Controls["buttonConnect"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         Sizer.Add(PasswordSizer, 0, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);

         wx.Sizer RootRowSizerIndex2 = new wx.BoxSizer(wx.Orientation.Horizontal);
         // Proportion 1 in the horizontal row gives the table all spare width; the edit column on
         // the right keeps its natural width.
         RootRowSizerIndex2.Add(Control.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.Right, 10);

         wx.Sizer RootRowSizerIndex2Index1 = new wx.BoxSizer(wx.Orientation.Vertical);
         // Eight rows by two columns with 10-pixel gaps; the sixteen cells below fill it exactly,
         // counting each spacer as one cell.
         wx.FlexGridSizer WhatsNewSizer = new wx.FlexGridSizer(8, 2, 10, 10);

         WhatsNewSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         WhatsNewSizer.Add(Control.Controls["textBoxVersion"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.AlignCenter);

         WhatsNewSizer.Add(Control.Controls["label3"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         WhatsNewSizer.Add(Control.Controls["comboBoxReleaseType"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);

         WhatsNewSizer.Add(Control.Controls["label2"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         WhatsNewSizer.Add(Control.Controls["comboBoxOS"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);

         // A 10-pixel spacer with a 0-pixel partner makes one blank row between the version fields
         // and the setup path.
         WhatsNewSizer.AddSpacer(10);
         WhatsNewSizer.AddSpacer(0);

         WhatsNewSizer.Add(Control.Controls["label6"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         wx.Sizer SetupSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         SetupSizer.Add(Control.Controls["textBoxSetupPath"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 10);
         SetupSizer.Add(Control.Controls["buttonSelectFile"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         WhatsNewSizer.Add(SetupSizer, 0, wx.SizerFlags.AlignCenter);

         // The empty first cell lines the only-older option up under the field column.
         WhatsNewSizer.AddSpacer(0);
         wx.Sizer tmpSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         tmpSizer.Add(Control.Controls["checkBoxOnlyOlder"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 10);
         tmpSizer.Add(Control.Controls["textBoxOnlyOlder"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         WhatsNewSizer.Add(tmpSizer, 0, wx.SizerFlags.AlignCenter);

         // The 10-pixel spacer ends its row, and the two 0-pixel spacers take a whole row, so the
         // update and delete buttons land in the field column of the last row.
         WhatsNewSizer.AddSpacer(10);
         WhatsNewSizer.AddSpacer(0);
         WhatsNewSizer.AddSpacer(0);

         tmpSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         tmpSizer.Add(Control.Controls["buttonUpdate"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 10);
         tmpSizer.Add(Control.Controls["buttonDelete"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         WhatsNewSizer.Add(tmpSizer, 0, wx.SizerFlags.AlignCenter);

         RootRowSizerIndex2Index1.Add(WhatsNewSizer);

         // The stretch spacer pushes the Test and Close buttons to the bottom of the right-hand
         // column.
         RootRowSizerIndex2Index1.AddStretchSpacer(1);

         wx.Sizer ButtonsSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         ButtonsSizer.AddStretchSpacer(1);
         ButtonsSizer.Add(Control.Controls["buttonTest"].WxWidgetsControl, 0, wx.SizerFlags.AlignTop | wx.SizerFlags.Right, 10);
         ButtonsSizer.Add(Control.Controls["buttonClose"].WxWidgetsControl, 0, wx.SizerFlags.AlignTop | wx.SizerFlags.Right, 10);
         RootRowSizerIndex2Index1.Add(ButtonsSizer, 0, wx.SizerFlags.Expand);

         RootRowSizerIndex2.Add(RootRowSizerIndex2Index1, 0, wx.SizerFlags.Expand);

         // Proportion 1 gives the table row all the height left after the password row.
         Sizer.Add(RootRowSizerIndex2, 1, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top | wx.SizerFlags.Bottom, 10);

         }
      }
   }
