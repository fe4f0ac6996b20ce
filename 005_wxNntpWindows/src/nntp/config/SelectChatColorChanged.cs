/*
 * Arranges the chat colour selection form using the inherited last-row arrangement. Before each
 * child is created, panel children are set to show their back colour and keep at least their
 * designed size. The overrides turn on fitting and name "buttonMoreColors" as the spacer control.
 */
using System.Windows.Forms.Customization;
using NntpApp.nntp.config;
using System.Windows.Forms;
using wx;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.nntp.config
{
    [Customization(typeof(SelectChatColorForm))]
    public class SelectChatColorChanged : SimpleArrangement.LastRowArrangement, IBeforeCreateChildControl
    {
        public void BeforeCreateChildControl(Control Parent, Control Child)
        {
            // Only Panel children are changed; every other child is created as usual.
            if (Child is System.Windows.Forms.Panel)
            {
                Child.ApplyBackColor = true;
                // Setting the minimum size to the current size stops layout from shrinking the
                // panel below its designed dimensions.
                Child.MinimumSize = Child.Size;
            }
        }

        protected override bool FitControl
        {
            get
            {
                return true;
            }
        }

        protected override string SpacerControl
        {
            get
            {
                return "buttonMoreColors";
            }
        }
    }
}
