/*
 * Replaces the panel's thread list and article list children with a single splitter window before
 * creation, then lets that splitter fill the panel.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;

using NntpApp.forms;
namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.forms.GroupContentPanel))]
  public class GroupContentPanel : IBeforeCreateControl, ILayout
  {
    public void BeforeCreateControl(Control Control)
    {
      Control articleListPanel = Control.Controls["articleListPanel"];
      Control threadListPanel = Control.Controls["threadListPanel"];
      // Both panels are fetched before Clear because the lookup by name needs them to still be in
      // the collection.
      Control.Controls.Clear();
      SplitterWindow splitter = new SplitterWindow();
      splitter.Name = "groupListPanelSplitterWindow";
      // The sash starts at the thread list's designed height, so the first pane opens at the size
      // the thread list was given.
      splitter.InitialSashPosition=threadListPanel.Height;
      splitter.WindowOne = threadListPanel;
      splitter.WindowTwo = articleListPanel;
      Control.Controls.Add(splitter);
    }


    public void Layout(Control Control)
    {
      wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
      // The splitter is looked up by the name set in BeforeCreateControl, so the two strings must
      // stay identical.
      sizer.Add(Control.Controls["groupListPanelSplitterWindow"].WxWidgetsControl, 1, wx.SizerFlags.wxEXPAND | wx.SizerFlags.wxGROW, 0);
    }
  }
}
