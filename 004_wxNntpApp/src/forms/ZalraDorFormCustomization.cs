/*
 * Adapts the main form across its lifecycle. BeforeCreateControl drops the download mode panel,
 * trims the tray menu, hides the toolbar dividers, hooks disposal and closing, and sets a 900x700
 * minimum size. AfterCreateControl registers the form as the application's main window and creates
 * the tray icon. Layout stacks the tab control, content panel, disclaimer and status bar in the
 * root content pane.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.Customization;
using ZalraDor.forms;
using System.Windows.Forms;
using NntpApp.controls;
using wx;
using NntpApp.audio;
using NntpApp.nntp;
using NntpApp.upload;
using NntpApp.generator;
using NntpApp.search;
using NntpApp.nntp.groups;
using wxNntpWindows.controls;
using NntpAppCommon;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDorForm))]
    public class ZalraDorFormCustomization : IBeforeCreateControl, ILayout,
        IAfterCreateControl
    {
        public void BeforeCreateControl(Control Control)
        {
            Control.RequiresLayoutOnResize();
            Control.Controls.Remove("downloadModePanel");
            Control.Disposed += new EventHandler(Control_Disposed);

            ZalraDorForm f = Control as ZalraDorForm;

            // trayIcon.WxWidgetsTaskBarIcon.PopupMenu(wxMenu) set all wxObject managing pointers to null
            // the wxObject destructor gets called when the app is terminated through the OS and results in an segfault
            // removing the exit and quit context menu items avoids wx.Object destructor being called
            f.trayIcon.ContextMenu.MenuItems.RemoveAt(4);
            // Index 4 is removed before index 3; reversing the order would shift the old item 4
            // into slot 3, and the wrong item would be removed.
            f.trayIcon.ContextMenu.MenuItems.RemoveAt(3);

            // hide ALL tool bar dividers
            f.FindControl("hDividerControl1").Visible = false;
            f.FindControl("hDividerControl2").Visible = false;
            f.FindControl("hDividerControlRight").Visible = false;
            
            // On close, the popup menu is cleared and the tray icon disposed, but only when a
            // native tray icon exists.
            f.Closed += delegate(object sender, EventArgs e)
            {
                if (f.trayIcon.WxWidgetsTaskBarIcon != null)
                {
                    f.trayIcon.WxWidgetsTaskBarIcon.PopupMenu(null);
                    f.trayIcon.Dispose();
                }

            };    

            Control.MinimumSize = new System.Drawing.Size(900, 700);
        }

        /// <summary>
        /// On disposal, wx object destructors are switched off and the application is marked as no
        /// longer running.
        /// </summary>
        void Control_Disposed(object sender, EventArgs e)
        {
            wx.Object.CallWxObjectDestructor = false;
            Application.IsApplicationRunning = false;
        }

        public void AfterCreateControl(Control Control)
        {
            Form.ApplicationMainWindow = Control as Form;

            // The cast requires a ZalraDorForm; the tray icon is created only now, after the form
            // itself exists.
            ZalraDorForm f = Control as ZalraDorForm;
            f.trayIcon.CreateControl();
        }
      


        public void Layout(Control Control)
        {
            

            // Only the content panel has proportion 1, so it takes all extra height; the tab bar,
            // disclaimer and status bar keep their natural heights.
            Sizer mainSizer = new BoxSizer(Orientation.wxVERTICAL);

            mainSizer.Add(Control.FindControl("tabControl").WxWidgetsControl,
                0, SizerFlags.wxGROW, 0);
            mainSizer.Add(Control.Controls["contentPanel"].WxWidgetsControl,
                1, SizerFlags.wxGROW | SizerFlags.wxEXPAND, 0);
            mainSizer.Add(Control.Controls["zalraDorDisclaimer"].WxWidgetsControl,
                0, SizerFlags.wxGROW | SizerFlags.wxEXPAND, 0);

            mainSizer.Add(Control.Controls["statusBar"].WxWidgetsControl,
                0, SizerFlags.wxGROW | SizerFlags.wxEXPAND,
                0);

            // The sizer goes on the root content pane, not on the window itself.
            Control.WxWidgetsControl.RootContentPane.Sizer = mainSizer;
        }
    }
}
