/*
 * Uses the Delete button as the dialog's affirmative button in the inherited dialog layout,
 * capturing its wx id at layout time.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using NntpApp.thumbnail;

namespace wxNntpApp.nntp.zalrador
   {
   [CustomizationAttribute(typeof(NntpApp.thumbnail.ConfirmDeleteThumbnailForm))]
   public class ConfirmDeleteThumbnailForm : SimpleArrangement.DialogFitSimpleArrangement
      {
      int DeleteButtonId { get; set; }
      protected override int AffirmativeButtonId
         {
         get
            {
            // Returns the id stored by Layout; it is 0 until Layout has run.
            return DeleteButtonId;
            }
         }

      public ConfirmDeleteThumbnailForm()
         {
         }

      public override void Layout(Control Control)
         {
         // Must be set before base.Layout, which reads AffirmativeButtonId.
         DeleteButtonId = Control.Controls["buttonDelete"].WxWidgetsId;
         base.Layout(Control);
         }
      }
   }
