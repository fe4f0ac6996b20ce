/*
 * Customizes the status bar. BeforeCreateControl subscribes to statistics updates to keep a
 * progress badge current, sets size requirements on the speed control under the WxMAC
 * configuration, and attaches StatusBarPanelOuterPanel to the outer panel. Layout then arranges
 * the outer panel's children in one horizontal row of label/value pairs, separated by stretch
 * spacers. StatusBarPanelOuterPanel creates that panel as a small-variant wx.Panel and paints it
 * with a white-to-grey gradient.
 */
using System;
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;
using NntpApp.nntp;
using NntpApp.nntp.server;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.forms.StatusBarPanel))]
    public class StatusBarPanel : IBeforeCreateControl, ILayout
    {
        /// <summary>
        /// Holds the last percentage shown; it starts at -1, so the first reading of 0 or more
        /// differs and updates the badge.
        /// </summary>
        int lastPercent = -1;
        public void BeforeCreateControl(Control Control)
        {
            Control.RequiresMinHeight();

            // update progress badge in taskbar or dock
            AppEvents.StatisticsUpdated += delegate()
            {
                NntpApp.util.ThreadUtilWindows.RunInMainThreadNoWait(UpdateProgressBadge);
            };
            
            // The speed control is looked up inside "outerPanel" and given minimum width and
            // height only under the WxMAC configuration.
            if (ReflectConfig.WxMAC)
            {
                // minimum width of speed control

                Control outerPanel = Control.FindControl("outerPanel");
                Control speedControl = outerPanel.Controls["speedControl"];
                speedControl.RequiresMinWidth();
                speedControl.RequiresMinHeight();

            }
            // Assigned before the outer panel exists, so its native panel and painting come from
            // StatusBarPanelOuterPanel.
            Control.Controls["outerPanel"].Customization = new StatusBarPanelOuterPanel();
        }

        private void UpdateProgressBadge()
        {
            ServerStatus.Statistics statistics = ServerStatus.Instance.GetStatistics();
            // The badge is touched only when the percentage changes. For example, 42 sets the
            // label "42 %", while 0 or any negative value removes the badge.
            if (statistics.ProgressPercent != lastPercent)
            {
                lastPercent = statistics.ProgressPercent;
                if (lastPercent > 0)
                {
                    String percentString = lastPercent + " %";
                    wx.Apple.SetBadgeLabel(percentString);
                }
                else
                {
                    wx.Apple.RemoveBadgeLabel();
                }
            }
        }

        public void Layout(Control Control)
        {
            Control outerPanel = Control.Controls["outerPanel"];
            wx.Window wxParent = outerPanel.WxWidgetsControl;

            // Every child of the outer panel gets the outer panel's native window as its layout
            // root, matching the sizer that holds them below.
            foreach (Control child in outerPanel.Controls)
            {
                child.WxLayoutRoot = wxParent;
            }                       

            // The outer panel fills the status bar's existing sizer at proportion 1;
            // wxFIXED_MINSIZE keeps its initial minimum size instead of recomputing it.
            Control.WxWidgetsControl.Sizer.Add(outerPanel.WxWidgetsControl, 1, SizerFlags.wxEXPAND |
                SizerFlags.wxFIXED_MINSIZE);
                       
            // outerPanel
            {
                // This horizontal sizer replaces the vertical one created in
                // CreateWxWidgetsControl.
                Sizer mainSizer = new BoxSizer(Orientation.wxHORIZONTAL);
                outerPanel.WxWidgetsControl.Sizer = mainSizer;

                // A 10 px leading gap; each label then has a 5 px right border, and each value has
                // a 15 px border before the next group.
                mainSizer.AddSpacer(10);
                {
                    // horizontal border between all labels
                    int h = 5;

                    // spacing between label columns
                    int colSpacing = 15; 
                                                                                        
                    // speed
                    mainSizer.Add(outerPanel.Controls["label1"].WxWidgetsControl,
                        0, SizerFlags.wxRIGHT| SizerFlags.wxALIGN_CENTER_VERTICAL, h);
                    mainSizer.Add(outerPanel.Controls["speedControl"].WxWidgetsControl,
                        0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, h);
                    mainSizer.Add(outerPanel.Controls["labelSpeed"].WxWidgetsControl,
                        0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, colSpacing);

                    // The stretch spacers at proportion 1 spread the leftover width between the
                    // speed, traffic, size and time groups.
                    mainSizer.AddStretchSpacer(1);

                    // traffic
                    mainSizer.Add(outerPanel.Controls["label2"].WxWidgetsControl,
                        0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, h);
                    mainSizer.Add(outerPanel.Controls["labelTransfer"].WxWidgetsControl,
                        0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, colSpacing);

                    mainSizer.AddStretchSpacer(1);

                    // size
                    mainSizer.Add(outerPanel.Controls["label4"].WxWidgetsControl,
                        0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, h);
                    mainSizer.Add(outerPanel.Controls["labelSize"].WxWidgetsControl,
                        0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, colSpacing);

                    mainSizer.AddStretchSpacer(1);

                    // time
                    mainSizer.Add(outerPanel.Controls["label5"].WxWidgetsControl,
                        0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, h);
                    mainSizer.Add(outerPanel.Controls["labelTime"].WxWidgetsControl,
                        0, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, colSpacing);

                    // The status label also has proportion 1, so it competes with the four spacers
                    // and receives one fifth of the leftover width, with a 16 px right border.
                    mainSizer.AddStretchSpacer(1);

                    // hints
                    mainSizer.Add(outerPanel.Controls["labelStatus"].WxWidgetsControl,
                        1, SizerFlags.wxRIGHT | SizerFlags.wxALIGN_CENTER_VERTICAL, 
                        16);
                }
            } 
        }

    }

    /// <summary>
    /// Attached through the assignment in BeforeCreateControl rather than through an attribute.
    /// </summary>
    public class StatusBarPanelOuterPanel : IPaint, ICreateWxWidgetsControl
    {
        /// <summary>
        /// Fills the whole client rect with a gradient from white at the top to grey (222, 222,
        /// 222) at the bottom.
        /// </summary>
        public void Paint(Control Control, wx.DC PaintDc)
        {
            PaintDc.GradientFillLinear(Control.WxWidgetsControl.ClientRect,
                wx.Colour.wxWHITE, wx.Colour.FindOrCreateColour(222, 222, 222),Direction.wxSOUTH);
        }

        public void CreateWxWidgetsControl(Control Control)
        {
            Control.WxWidgetsControl = new wx.Panel(Control.WxParentContent, Control.WxWidgetsId,
                Control.DefaultPosition, Control.DefaultSize, 65536u, Control.Name);
            // The small window variant is requested right after the panel is created.
            Control.WXWindowVariant = wx.WindowVariant.wxWINDOW_VARIANT_SMALL;
            // A placeholder sizer; Layout replaces it with a horizontal one.
            Control.WxWidgetsControl.Sizer = new wx.BoxSizer(Orientation.wxVERTICAL);
        }
    }
}
