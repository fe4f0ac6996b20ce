/*
 * Rebuilds the group content panel around a splitter. BeforeCreateControl takes out the
 * "threadListPanel" and "articleListPanel" controls and clears all children. It then places
 * "threadListPanel" in the splitter's first pane and "articleListPanel" in the second. Layout
 * makes that splitter fill the panel.
 */
using System.Windows.Forms.Customization;
using wx;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.GroupContentPanel))]
    public class GroupContentPanel : ILayout, IBeforeCreateControl
    {
        public GroupContentPanel() { }

        public void BeforeCreateControl(Control Control)
        {
            // The variable named threadListPanel holds the "articleListPanel" control, and
            // threadContentPanel holds "threadListPanel".
            Control threadListPanel = Control.Controls["articleListPanel"];
            Control threadContentPanel = Control.Controls["threadListPanel"];

            // Clearing the children before adding the splitter leaves the splitter as the panel's
            // only direct child.
            Control.Controls.Clear();

            System.Windows.Forms.SplitterWindow splitter = new System.Windows.Forms.SplitterWindow();
            splitter.Name = "groupListPanelSplitterWindow";
            // The first pane starts at the height the "threadListPanel" control already had.
            splitter.InitialSashPosition = threadContentPanel.Height;
            splitter.WindowOne = threadContentPanel;
            splitter.WindowTwo = threadListPanel;

            Control.Controls.Add(splitter);
        }

        public void Layout(Control Control)
        {
            Sizer sizer = Control.WxWidgetsControl.Sizer;
            sizer.Add(Control.Controls["groupListPanelSplitterWindow"].WxWidgetsControl, 1, SizerFlags.wxEXPAND, 0);
        }
    }
}
