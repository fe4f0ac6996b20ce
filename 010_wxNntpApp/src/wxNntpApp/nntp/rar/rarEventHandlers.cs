/*
 * Ties the archive dialogs to DialogFitSimpleArrangement: four classes change nothing and use its
 * default layout, and only the unpack form builds its own by adding a toolbar and a file table to
 * the root content pane's sizer.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using NntpApp.rar;

namespace wxNntpApp.nntp.rar
   {
   [CustomizationAttribute(typeof(NntpApp.rar.JoinFilesForm))]
   public class JoinFilesForm : SimpleArrangement.DialogFitSimpleArrangement
      {
      public JoinFilesForm()
         {
         }
      }


   [CustomizationAttribute(typeof(NntpApp.nntp.rar.UnRarExtractForm))]
   public class UnRarExtractForm : SimpleArrangement.DialogFitSimpleArrangement
      {
      public UnRarExtractForm()
         {
         }
      }


   [CustomizationAttribute(typeof(NntpApp.rar.UnRarForm))]
   public class UnRarFormCustomization :ILayout
      {
      public UnRarFormCustomization()
         {
         }

      public void Layout(Control Control)
         {

         wx.Sizer Sizer = Control.WxWidgetsControl.RootContentPane.Sizer;
         // The toolbar has a left border only and proportion 0, so it keeps its natural size at
         // the top.
         Sizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, wx.SizerFlags.Left, 10);
         // The file table has proportion 1 with Expand, so it fills everything below the toolbar.
         Sizer.Add(Control.Controls["tableFiles"].WxWidgetsControl, 1, wx.SizerFlags.Expand | wx.SizerFlags.Left | wx.SizerFlags.Right | wx.SizerFlags.Bottom, 10);
         }
      }

   [CustomizationAttribute(typeof(NntpApp.rar.UnRarPasswordForm))]
   public class UnRarPasswordForm : SimpleArrangement.DialogFitSimpleArrangement
      {
      public UnRarPasswordForm()
         {
         }
      }


   [CustomizationAttribute(typeof(NntpApp.rar.UnRarProgressForm))]
   public class UnRarProgressForm : SimpleArrangement.DialogFitSimpleArrangement
      {
      public UnRarProgressForm()
         {
         }
      }

   }
