/*
 * Reshapes a group list panel into a two-pane splitter, then sizes every pane. BeforeCreateControl
 * moves the categories control into a framed panel and puts that frame and the table into a left
 * panel. It moves the search box, browser panel, title label and content panel into a right panel,
 * and sets both panels as the splitter's windows. Layout must run after that step, because it
 * finds these controls again by the names assigned there ("splitter", "catPanel"). It then gives
 * each pane a vertical sizer and configures the splitter.
 */
using System.Collections.Generic;
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using NntpApp.controls;
using ZalraDor.forms;
using wx;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.forms.GroupListPanel))]
    public class GroupListPanelCustomization : IBeforeCreateControl, ILayout        
    {
        public void BeforeCreateControl(Control Control)
        {          
            Control.FindControl("toolbar").RequiresMinHeight();

            System.Windows.Forms.SplitterWindow splitter1 = new System.Windows.Forms.SplitterWindow();
            splitter1.Name = "splitter";

            System.Windows.Forms.Panel leftPanel = new System.Windows.Forms.Panel();
            leftPanel.Name = "leftPanel";
            // The frame has no corner size, a silver border and transparent foreground colours;
            // "catPanel" is the name Layout looks up.
            XFrameControl xFrame = new XFrameControl();
            xFrame.CornerSize = 0;
            xFrame.Name = "catPanel";
            xFrame.BorderColor = System.Drawing.Color.Silver;
            xFrame.ForeColorA = System.Drawing.Color.Transparent;
            xFrame.ForeColorB = System.Drawing.Color.Transparent;
            leftPanel.Controls.Add(xFrame);

            Control newsgroupCategories = Control.FindControl("newsgroupTabCategories", false);
            // Precondition: the control found must be a NewsgroupTabCategories, otherwise the cast
            // yields null and setting BorderStyle throws.
            ZalraDor.forms.NewsgroupTabCategories cat = newsgroupCategories as ZalraDor.forms.NewsgroupTabCategories;
            cat.BorderStyle = BorderStyle.None;
            newsgroupCategories.RequiresMinHeight();
            // Each moved control is removed from this panel before being added to its new
            // container, so it has a single parent at a time.
            Control.Controls.Remove(newsgroupCategories);
            xFrame.Controls.Add(newsgroupCategories);

            Control tabControl = Control.FindControl("table", false);
            Control.Controls.Remove(tabControl);
            leftPanel.Controls.Add(tabControl);
                     

            System.Windows.Forms.Panel rightPanel = new System.Windows.Forms.Panel();
            rightPanel.Name = "rightPanel";
            Control searchBox = Control.FindControl("searchBoxControl");
            Control.Controls.Remove(searchBox);
            rightPanel.Controls.Add(searchBox);

            Control webBrowserPanel = Control.FindControl("webBrowserPanel");
            Control.Controls.Remove(webBrowserPanel);
            rightPanel.Controls.Add(webBrowserPanel);

            Control groupTitle = Control.FindControl("labelNewsgroupTitle");
            Control.Controls.Remove(groupTitle);
            rightPanel.Controls.Add(groupTitle);

            Control groupContent = Control.FindControl("groupContentPanel");
            Control.Controls.Remove(groupContent);
            rightPanel.Controls.Add(groupContent);

            // The splitter is added to the panel last, after the moved controls have left
            // Control.Controls.
            splitter1.WindowOne = leftPanel;
            splitter1.WindowTwo = rightPanel;
           
            Control.Controls.Add(splitter1);
        }
        
        public void Layout(Control Control)
        {            
            // A new vertical sizer replaces whatever sizer the control had.
            Sizer mainSizer = new BoxSizer(Orientation.wxVERTICAL);
            Control.WxWidgetsControl.Sizer = mainSizer;
     
            Control.RequiresLayoutOnResize();
      
            // Toolbar row: a 10 px leading gap, then the toolbar at proportion 1, so it stretches
            // across the remaining width.
            Sizer toolbarSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            toolbarSizer.AddSpacer(10);
     
            Control toolbarControl = Control.FindControl("toolbar");            
            toolbarSizer.Add(toolbarControl.WxWidgetsControl,
                1, SizerFlags.wxEXPAND, 0);
                                 
            mainSizer.Add(toolbarSizer, 0, SizerFlags.wxEXPAND);
                        
            // The splitter and its two windows are the objects built in BeforeCreateControl.
            System.Windows.Forms.SplitterWindow splitter = Control.FindControl("splitter") as System.Windows.Forms.SplitterWindow;
            Control windowOne = splitter.WindowOne;
            Control windowTwo = splitter.WindowTwo;

            Sizer windowOneSizer = new BoxSizer(Orientation.wxVERTICAL);
            windowOne.WxWidgetsControl.Sizer = windowOneSizer;
            Control xFrame = windowOne.FindControl("catPanel");          
            Sizer xFrameSizer = new BoxSizer(Orientation.wxVERTICAL);
            xFrame.WxWidgetsControl.Sizer = xFrameSizer;
            xFrameSizer.Add(xFrame.FindControl("newsgroupTabCategories", false).WxWidgetsControl,
                1, SizerFlags.wxEXPAND, 0);
            // The frame sits at proportion 0, so the categories keep their natural height; after a
            // 10 px gap the table at proportion 1 takes the rest of the left pane.
            windowOneSizer.Add(xFrame.WxWidgetsControl, 0, SizerFlags.wxALIGN_TOP | SizerFlags.wxALL | SizerFlags.wxEXPAND, 0);
            windowOneSizer.AddSpacer(10);       
            
            windowOneSizer.Add(windowOne.FindControl("table",false).WxWidgetsControl,
               1, 
               SizerFlags.wxEXPAND, 
               0);
                                 
            // Right pane: the search box with a 7 px right border, an 8 px gap, then the browser
            // panel and a sub-sizer both at proportion 1, so they share the leftover height
            // equally.
            Sizer windowTwoSizer = new BoxSizer(Orientation.wxVERTICAL);
            windowTwo.WxWidgetsControl.Sizer = windowTwoSizer;

            windowTwoSizer.Add(windowTwo.FindControl("searchBoxControl").WxWidgetsControl,
                0, SizerFlags.wxGROW | SizerFlags.wxRIGHT, 7);
            windowTwoSizer.AddSpacer(8);
                           
            windowTwoSizer.Add(windowTwo.FindControl("webBrowserPanel").WxWidgetsControl,
                1,
                SizerFlags.wxEXPAND,
                0);

            // The sub-sizer keeps the group title at its natural height, 10 px above the content
            // panel, which fills the remainder.
            Sizer windowTwoSubSizer = new BoxSizer(Orientation.wxVERTICAL); 
            windowTwoSubSizer.Add(windowTwo.FindControl("labelNewsgroupTitle").WxWidgetsControl,
                0, SizerFlags.wxGROW | SizerFlags.wxBOTTOM, 10);
            windowTwoSubSizer.Add(windowTwo.FindControl("groupContentPanel").WxWidgetsControl,
                1,
                SizerFlags.wxEXPAND,
                0);
            
            windowTwoSizer.Add(windowTwoSubSizer,1,SizerFlags.wxGROW, 0);


            mainSizer.Add(splitter.WxWidgetsControl, 1,
                SizerFlags.wxGROW | SizerFlags.wxEXPAND, 0);
            
            // A vertical split places the panes side by side; a sash gravity of 0.0 gives all
            // resize changes to the right pane, so the left pane keeps its width.
            splitter.WxWidgetsSplitterWindow.SplitMode = SplitMode.wxSPLIT_VERTICAL;
            splitter.WxWidgetsSplitterWindow.SashGravity = 0.0;

            // The same 274 px serves as both the minimum pane size and the initial sash position,
            // so the left pane starts at its minimum width.
            int leftPanelMinSize = 274;
            NntpApp.nntp.AppLog.Log("leftPanel min size= "+leftPanelMinSize);
            splitter.WxWidgetsSplitterWindow.MinimumPaneSize = leftPanelMinSize;
                      
            splitter.WxWidgetsSplitterWindow.SashPosition = leftPanelMinSize;

            // The final Layout call applies all the sizers once they are attached.
            Control.WxWidgetsControl.Layout();

        }

    }
}
