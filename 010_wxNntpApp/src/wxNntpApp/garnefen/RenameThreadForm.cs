/*
 * Widens the rename thread dialog's name text box before it is created. The label's line width is
 * then set to the same new width, so the label text wraps to match the text box.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;

namespace wxNntpApp.garnefen {
    [CustomizationAttribute(typeof(NntpApp.garnefen.RenameThreadForm))]
    public class RenameThreadForm : SimpleArrangement.DialogFitSimpleArrangement, IBeforeCreateControl {
        public RenameThreadForm() {}
        
        public void BeforeCreateControl(Control Control) {
            Control control = Control.FindControl("textBoxName");
            System.Drawing.Size size = control.Size;
            // The width grows by half, with integer division: 200 becomes 300, and 101 becomes
            // 151.
            size.Width += size.Width / 2;
            control.Size = size;
            
            control = Control.FindControl("label2");
            ((Label) control).LineWidth = size.Width;
        }
    }
}
