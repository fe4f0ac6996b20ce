/*
 * Restructures the group list panel into a left/right splitter under a toolbar.
 * BeforeCreateControl moves child controls into new parents. The search box and table go to a left
 * panel. The system and newsgroup category controls go into a bordered frame inside that left
 * panel. The web browser panel, title and group content go to a right panel. Layout then finds
 * these controls by the names given here and builds one sizer per container. Any name change must
 * be made in both methods.
 */
using System.Collections.Generic;
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;
using NntpApp.nntp;
using NntpApp.controls;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.GroupListPanel))]
    public class GroupListPanel : ILayout, IBeforeCreateControl
    {
        public GroupListPanel() { }
        public void BeforeCreateControl(Control Control)
        {
            // Only the toolbar asks for minimum height here; the other controls get their height
            // from their sizers.
            Control.FindControl("toolbar").RequiresMinHeight();
            System.Windows.Forms.SplitterWindow splitter = new System.Windows.Forms.SplitterWindow();

            splitter.Name = "splitter";

            System.Windows.Forms.Panel leftPanel = new System.Windows.Forms.Panel();
            leftPanel.Name = "leftPanel";
            // catPanel draws a gray border around the two category controls; both ForeColorA and
            // ForeColorB are transparent.
            XFrameControl catPanel = new XFrameControl();
            catPanel.Name = "catPanel";
            catPanel.BorderColor = System.Drawing.Color.Gray;
            catPanel.ForeColorA = System.Drawing.Color.Transparent;
            catPanel.ForeColorB = System.Drawing.Color.Transparent;
            leftPanel.Controls.Add(catPanel);

            Control control = Control.FindControl("searchBoxControl");
            // Each control is removed from this panel before it is added to its new parent, so it
            // ends up in exactly one parent.
            Control.Controls.Remove(control);
            leftPanel.Controls.Add(control);

            control = Control.FindControl("systemCategoriesControl");
            // This cast result is not used later in the method.
            NntpApp.forms.SystemCategoriesControl systemCategories = control as NntpApp.forms.SystemCategoriesControl;
            Control.Controls.Remove(control);
            catPanel.Controls.Add(control);

            control = Control.FindControl("newsgroupTabCategories", false);
            NntpApp.forms.NewsgroupTabCategories newsgroupCategories = (control as NntpApp.forms.NewsgroupTabCategories);
            newsgroupCategories.table.HasBorder = false; //remove border for look in panel
            // The tab categories ask for minimum height because catPanel is given proportion 0 in
            // Layout, so its height comes from its children.
            control.RequiresMinHeight();
            Control.Controls.Remove(control);
            catPanel.Controls.Add(control);

            control = Control.FindControl("table", false);
            Control.Controls.Remove(control);
            leftPanel.Controls.Add(control);

            System.Windows.Forms.Panel rightPanel = new System.Windows.Forms.Panel();
            rightPanel.Name = "rightPanel";

            control = Control.FindControl("webBrowserPanel");
            Control.Controls.Remove(control);
            rightPanel.Controls.Add(control);

            control = Control.FindControl("labelTitle");
            Control.Controls.Remove(control);
            rightPanel.Controls.Add(control);

            control = Control.FindControl("groupContentPanel");
            Control.Controls.Remove(control);
            rightPanel.Controls.Add(control);

            // WindowOne becomes the left pane and WindowTwo the right pane, because Layout sets
            // the split mode to vertical.
            splitter.WindowOne = leftPanel;
            splitter.WindowTwo = rightPanel;

            Control.Controls.Add(splitter);
            
            }

        public void Layout(Control Control)
        {
            Sizer mainSizer = new BoxSizer(Orientation.wxVERTICAL);
            // Assigning a new vertical sizer discards any sizer the panel had before.
            Control.WxWidgetsControl.Sizer = mainSizer;

            //toolbar
            Control.RequiresLayoutOnResize();
            Sizer toolbarSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            toolbarSizer.AddSpacer(10);
            // A 10-pixel spacer indents the toolbar; toolbarSizer is added with default flags, so
            // it keeps its natural height.
            toolbarSizer.Add(Control.FindControl("toolbar").WxWidgetsControl, 0, SizerFlags.wxEXPAND, 0);
            mainSizer.Add(toolbarSizer);

            // The "as" cast relies on BeforeCreateControl having added a SplitterWindow named
            // "splitter".
            System.Windows.Forms.SplitterWindow splitter = Control.FindControl("splitter") as System.Windows.Forms.SplitterWindow;
            Control leftPanel = splitter.WindowOne;
            Control rightPanel = splitter.WindowTwo;

            //left panel: 
            //  search box at top, categories in the middle, table below:
            Sizer leftSizer = new BoxSizer(Orientation.wxVERTICAL);
            // Each container gets its own sizer, so controls are laid out within their new parent
            // rather than the top panel.
            leftPanel.WxWidgetsControl.SetSizer(leftSizer);

            leftSizer.Add(leftPanel.FindControl("searchBoxControl").WxWidgetsControl, 0, 
                SizerFlags.wxEXPAND | SizerFlags.wxBOTTOM, 10);

            Control catPanel = leftPanel.FindControl("catPanel");

            Sizer catPanelSizer = new BoxSizer(Orientation.wxVERTICAL);
            catPanel.WxWidgetsControl.SetSizer(catPanelSizer);
            Control control;
            control = catPanel.FindControl("systemCategoriesControl");
            // Margins of 1 pixel on the left and right, plus the top for the first control, keep
            // the children just inside catPanel's edges.
            catPanelSizer.Add(control.WxWidgetsControl, 0, 
                SizerFlags.wxEXPAND|SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 1);

            control = catPanel.FindControl("newsgroupTabCategories", false);
            catPanelSizer.Add(control.WxWidgetsControl, 0,
            SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 1);
          // A 1-pixel spacer below the tab categories matches the 1-pixel inset at the top.
          catPanelSizer.AddSpacer(1);

           // catPanel has proportion 0, so it keeps its natural height; the table below has
           // proportion 1 and takes the rest.
           leftSizer.Add(catPanel.WxWidgetsControl, 0,
                SizerFlags.wxEXPAND|SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP | SizerFlags.wxBOTTOM, 2);

          leftSizer.AddSpacer(10);
          leftSizer.Add(leftPanel.FindControl("table", false).WxWidgetsControl, 1, SizerFlags.wxEXPAND, 0);
          
            //right panel: web browser on top, title and content table in middle

          Sizer browserSizer = new BoxSizer(Orientation.wxVERTICAL);
            // The browser panel and the title-plus-content sizer both have proportion 1, so they
            // split the spare height equally.
            browserSizer.Add(rightPanel.FindControl("webBrowserPanel").WxWidgetsControl, 1, SizerFlags.wxEXPAND, 0);

            Sizer contentSizer = new BoxSizer(Orientation.wxVERTICAL);
            contentSizer.Add(rightPanel.FindControl("labelTitle").WxWidgetsControl, 0, 
                SizerFlags.wxEXPAND | SizerFlags.wxBOTTOM, 10);
            contentSizer.Add(rightPanel.FindControl("groupContentPanel").WxWidgetsControl, 1, SizerFlags.wxEXPAND,0);

            browserSizer.Add(contentSizer, 1, SizerFlags.wxEXPAND, 0);
            rightPanel.WxWidgetsControl.SetSizer(browserSizer);

            //splitter at very bottom
            mainSizer.Add(splitter.WxWidgetsControl, 1, SizerFlags.wxEXPAND, 0);
            // wxSPLIT_VERTICAL places the panes side by side. A SashGravity of 0 gives any change
            // in splitter size to the right pane, so the left pane keeps its width.
            splitter.WxWidgetsSplitterWindow.SplitMode = global::wx.SplitMode.wxSPLIT_VERTICAL;
            splitter.WxWidgetsSplitterWindow.SashGravity = 0;

            // The value is 364 - 90 = 274 pixels.
            int defaultLeftPanelSize = 364 - 90;

            AppLog.Log("leftPanel min size= " + defaultLeftPanelSize);
            // The same value serves as the minimum pane size and the first sash position, so the
            // left pane starts at its smallest allowed width of 274 pixels. The minimum also holds
            // for the right pane.
            splitter.WxWidgetsSplitterWindow.MinimumPaneSize = defaultLeftPanelSize;
            splitter.WxWidgetsSplitterWindow.SashPosition = defaultLeftPanelSize;
            

            // Calling Layout here applies the new sizers at once.
            Control.WxWidgetsControl.Layout();
        }
        

    }
}
