/*
 * Supplies wxWidgets layouts for two forms, the source viewer and the message composer, each tied
 * to its form by the CustomizationAttribute. The viewer appends to the sizer that the root content
 * pane already has, while the composer builds a fresh vertical sizer and installs it as the pane's
 * sizer at the end. Both locate child controls by name in Control.Controls, so each name used here
 * must exist on the form.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using System.Drawing;
using NntpApp.forms;

namespace wxNntpApp.forms
   {
   [CustomizationAttribute(typeof(NntpApp.forms.ViewSourceForm))]
   public class ViewSourceForm:ILayout,IBeforeCreateControl
      {
      public ViewSourceForm()
         {
         }

      public void BeforeCreateControl(Control Control)
         {
         // Asks for a new layout whenever the window is resized, so the single text box keeps
         // tracking the window size.
         Control.RequiresLayoutOnResize();
         }

      public void Layout(Control Control)
         {
         wx.Sizer Sizer = Control.WxWidgetsControl.RootContentPane.Sizer;
         // Proportion 1 plus Expand lets the source text box take all free space in both
         // directions.
         Sizer.Add(Control.Controls["textBoxSource"].WxWidgetsControl, 1, wx.SizerFlags.Expand);
         }
      }

   [CustomizationAttribute(typeof(NntpApp.forms.WriteMessageForm))]
   public class WriteMessageFormCustomizaton : ILayout
      {
      public WriteMessageFormCustomizaton()
         {
         }

      public void Layout(Control Control)
         {
         wx.Sizer Sizer = new wx.BoxSizer(wx.Orientation.Vertical);

         // Five rows by two columns, 5 pixels between rows and 10 between columns; the ten cells
         // added below fill it exactly (label/field pairs, with the two spacers making the third
         // row).
         wx.FlexGridSizer TableSizer = new wx.FlexGridSizer(5, 2, 5, 10);
         // Column 1, the input column, takes any extra width; with Expand only the subject field
         // stretches into it.
         TableSizer.AddGrowableCol(1);

         // Width 300 sets a floor for the name and email fields; height -1 keeps the default
         // height.
         Control.Controls["username"].WxWidgetsControl.MinSize = new Size(300,-1);
         Control.Controls["email"].WxWidgetsControl.MinSize = new Size(300, -1);

         TableSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         TableSizer.Add(Control.Controls["username"].WxWidgetsControl);

         TableSizer.Add(Control.Controls["label2"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         TableSizer.Add(Control.Controls["email"].WxWidgetsControl);

         // The two spacers fill both cells of one row, leaving a 20-pixel gap between the identity
         // fields and the subject fields.
         TableSizer.AddSpacer(20);
         TableSizer.AddSpacer(20);

         TableSizer.Add(Control.Controls["label4"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         TableSizer.Add(Control.Controls["subject"].WxWidgetsControl, 0, wx.SizerFlags.Expand);

         TableSizer.Add(Control.Controls["label5"].WxWidgetsControl, 0, wx.SizerFlags.AlignCenter);
         TableSizer.Add(Control.Controls["newsgroup"].WxWidgetsControl);

      

         Sizer.Add(TableSizer, 0, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);
         // The message text is the only item with proportion 1, so it takes all extra height when
         // the window grows.
         Sizer.Add(Control.Controls["msgText"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);

         wx.Sizer ButtonSizer = new wx.BoxSizer(wx.Orientation.Horizontal);
         // The stretch spacer pushes Cancel and Send to the right edge; Send sits 10 pixels after
         // Cancel.
         ButtonSizer.AddStretchSpacer(1);
         ButtonSizer.Add(Control.Controls["buttonCancel"].WxWidgetsControl);
         ButtonSizer.Add(Control.Controls["buttonSend"].WxWidgetsControl, 0, wx.SizerFlags.Left, 10);

         Sizer.Add(ButtonSizer, 0, wx.SizerFlags.Bottom | wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Top, 10);


         // Installing the sizer last means the pane uses only the finished tree.
         Control.WxWidgetsControl.RootContentPane.Sizer = Sizer;
         }
      }
   }
