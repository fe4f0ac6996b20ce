/*
 * Lays out the download dialogs and panels, tying each class to a form type through the
 * CustomizationAttribute. Panels (the tab and the select panel) add to the control's own Sizer,
 * while dialogs add to RootContentPane.Sizer; the two change-name and folder forms show the other
 * routes, a size tweak in BeforeCreateControl and a full hand-built layout. Every control is
 * fetched by name, so renaming a control on the form means changing the string here. Borders are
 * 10 pixels throughout, with 20 used to set the folder combo box apart from what follows it.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using NntpApp.wizard;
using System.Drawing;

namespace wxNntpApp.nntp.autodl
   {
   [CustomizationAttribute(typeof(NntpApp.wizard.AutoDownloadTab))]
   public class AutoDownloadTab : ILayout, IBeforeCreateControl
      {
      public AutoDownloadTab()
         {
         }

      public void BeforeCreateControl(Control Control)
         {
         // Requires a minimum height for the tab control, since it gets proportion 0 below and
         // cannot win space from the table.
         Control.Controls["tabControl"].RequiresMinHeight();
         }

      public void Layout(Control Control)
         {
         // root sizer
         wx.Sizer Sizer = Control.WxWidgetsControl.Sizer;
         Sizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, wx.SizerFlags.Left | wx.SizerFlags.Right, 10);
         // The table is the only item with proportion 1, so it takes all the extra height between
         // the fixed toolbar and the tab control.
         Sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Expand, 10);
         Sizer.Add(Control.Controls["tabControl"].WxWidgetsControl, 0, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top | wx.SizerFlags.Bottom, 10);
         }
      }

   [CustomizationAttribute(typeof(NntpApp.wizard.ChangeDownloadNameForm))]
   public class ChangeDownloadNameForm : SimpleArrangement.DialogFitSimpleArrangement,IBeforeCreateControl
      {
      public ChangeDownloadNameForm()
         {
         }

      public void BeforeCreateControl(Control Control)
         {
         Control TextBox = Control.FindControl("textBoxName");
         Size NameSize = TextBox.Size;
         // Widens the name box by half its width using integer division, so 200 becomes 300 and
         // 201 becomes 301; the height is unchanged.
         NameSize.Width += NameSize.Width/2;
         TextBox.Size = NameSize;
         }

      }

   [CustomizationAttribute(typeof(NntpApp.wizard.ConfigFoldersForm))]
   public class ConfigFoldersForm : ILayout
      {
      public ConfigFoldersForm()
         {
         }

      public void Layout(Control Control)
         {
         wx.Sizer Sizer = Control.WxWidgetsControl.RootContentPane.Sizer;

         wx.Sizer Row1Sizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         // Proportion 1 in a horizontal box makes the table take the spare width, leaving the
         // folder column at its natural width on the right.
         Row1Sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.Expand);
         
         wx.Sizer FolderSizer = new wx.BoxSizer(wx.Orientation.Vertical);
         // Label and field pairs stack vertically, with a 10-pixel gap below each.
         FolderSizer.Add(Control.Controls["labelName"].WxWidgetsControl, 0, wx.SizerFlags.Bottom, 10);
         FolderSizer.Add(Control.Controls["textBoxName"].WxWidgetsControl, 0, wx.SizerFlags.Bottom, 10);
         FolderSizer.Add(Control.Controls["labelFolder"].WxWidgetsControl, 0, wx.SizerFlags.Bottom, 10);
         FolderSizer.Add(Control.Controls["textBoxFolder"].WxWidgetsControl, 0, wx.SizerFlags.Bottom, 10);
         FolderSizer.Add(Control.Controls["linkLabelSelect"].WxWidgetsControl, 0, wx.SizerFlags.Bottom, 10);

         Row1Sizer.Add(FolderSizer, 0, wx.SizerFlags.Left, 10);
         // Proportion 1 gives this table row all the extra height; the button row below stays
         // fixed.
         Sizer.Add(Row1Sizer, 1, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);

         wx.Sizer ButtonSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         ButtonSizer.Add(Control.Controls["buttonNew"].WxWidgetsControl, 0, wx.SizerFlags.Right, 10);
         ButtonSizer.Add(Control.Controls["buttonDelete"].WxWidgetsControl);
         // The stretch spacer splits the buttons: New and Delete stay on the left, Cancel and OK
         // go to the right.
         ButtonSizer.AddStretchSpacer(1);
         ButtonSizer.Add(Control.Controls["buttonCancel"].WxWidgetsControl, 0, wx.SizerFlags.Right, 10);
         ButtonSizer.Add(Control.Controls["buttonOK"].WxWidgetsControl);
         
         Sizer.Add(ButtonSizer, 0, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top | wx.SizerFlags.Bottom, 10);
         }
      }

   [CustomizationAttribute(typeof(NntpApp.wizard.DownloadWizardSelectForm))]
   public class DownloadWizardSelectForm : ILayout
      {

      public DownloadWizardSelectForm()
         {
         }

      public void Layout(Control Control)
         {
         // Entry and exit markers go to the application log so the layout call can be traced.
         NntpApp.nntp.AppLog.Log("(customization) DownloadWizardSelectForm.layout");
         // dialog root sizer
         wx.Sizer Sizer = Control.WxWidgetsControl.RootContentPane.Sizer;

         wx.Sizer ActionBorderSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         ActionBorderSizer.Add(Control.Controls["pictureBoxFolder"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 10);
         ActionBorderSizer.Add(Control.Controls["comboBoxFolder"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 20);
         ActionBorderSizer.Add(Control.Controls["labelSize"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 10);
         ActionBorderSizer.AddStretchSpacer(1);
         // ReserveSpaceEvenIfHidden keeps the progress picture's slot when it is hidden, so the
         // row does not reflow as it toggles.
         ActionBorderSizer.Add(Control.Controls["pictureBoxProgress"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.ReserveSpaceEvenIfHidden);
         Sizer.Add(ActionBorderSizer, 0, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);

         // Both tables have proportion 1, so extra height is split equally between them; for
         // example, 200 spare pixels give each 100.
         Sizer.Add(Control.Controls["tableTasks"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);
         Sizer.Add(Control.Controls["tableFiles"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);
         NntpApp.nntp.AppLog.Log("(customization) DownloadWizardSelectForm.layout exit");

         // The standard dialog button sizer places Download and Cancel in the platform's usual
         // order; Realize must run after the buttons are added and before the sizer is used.
         wx.StdDialogButtonSizer SdbSizer = new wx.StdDialogButtonSizer();
         SdbSizer.AddButton(Control.Controls["buttonDownload"].WxWidgetsControl);
         SdbSizer.AddButton(Control.Controls["buttonCancel"].WxWidgetsControl);
         SdbSizer.Realize();
         Sizer.Add(SdbSizer, 0, wx.SizerFlags.Expand, 10);
	      }
      }

   [CustomizationAttribute(typeof(NntpApp.wizard.DownloadWizardSelectPanel))]
   public class DownloadWizardSelectPanel : ILayout
      {

      public DownloadWizardSelectPanel()
         {
         }

      public void Layout(Control Control)
         {
         // Differs from the select dialog by putting Download inline with the folder row and
         // adding a progress label and bar instead of a button row.
         NntpApp.nntp.AppLog.Log("(customization) DownloadWizardSelectPanel.layout");
         // root sizer
         wx.Sizer Sizer = Control.WxWidgetsControl.Sizer;

         wx.Sizer ActionBorderSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         ActionBorderSizer.Add(Control.Controls["pictureBoxFolder"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 10);
         ActionBorderSizer.Add(Control.Controls["comboBoxFolder"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 20);
         ActionBorderSizer.Add(Control.Controls["buttonDownload"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 20);
         ActionBorderSizer.Add(Control.Controls["labelSize"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 10);
         ActionBorderSizer.AddStretchSpacer(1);
         ActionBorderSizer.Add(Control.Controls["labelProgress"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right, 10);
         // The bar and the picture after it reserve their space while hidden, so the labels to
         // their left keep their positions.
         ActionBorderSizer.Add(Control.Controls["progressBar"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.Right | wx.SizerFlags.ReserveSpaceEvenIfHidden, 10);
         ActionBorderSizer.Add(Control.Controls["pictureBoxProgress"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter | wx.SizerFlags.ReserveSpaceEvenIfHidden);
         Sizer.Add(ActionBorderSizer, 0, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);

         Sizer.Add(Control.Controls["tableTasks"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);
         // Here the lower table gets a bottom border too, since no button row follows it.
         Sizer.Add(Control.Controls["tableFiles"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top | wx.SizerFlags.Bottom, 10);
         NntpApp.nntp.AppLog.Log("(customization) DownloadWizardSelectPanel.layout exit");
         }
      }
   }
