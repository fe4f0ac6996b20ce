/*
 * Customizes the ZalraDor toolbar after its wx toolbar exists. The Buy tool is shown for trial
 * accounts, and a Free/Highspeed toggle pair is shown while a flatrate is available.
 * AfterCreateControl applies both rules once, then reruns them on the AccountChanged and
 * FlatrateChanged events. The toggle pair is built a single time and afterwards only detached and
 * re-added. Clicking a toggle sends the chosen mode to AppCommands.
 */
using System;
using Nntp = NntpApp.nntp;
using System.Windows.Forms;
using wx = global::wx;
using System.Windows.Forms.Customization;
using NntpApp.controls;
using NntpApp.util;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.forms.ZalradorToolbar))]
    public class ZalradorToolbar : IBeforeCreateControl, IAfterCreateControl
    {
        private XToolbarItem BuyItem { get; set; }
        private wx.ToolBarTool DownloadMode { get; set; }
        private wx.ToolBarTool Separator { get; set; }   
        private wx.BitmapToggleButton Free { get; set; }
        private wx.BitmapToggleButton Highspeed { get; set; }        
        
        /// <summary>
        /// AreToolsCreated guards the one-time build of the toggle pair. AreToolsAdded records
        /// whether its separator and tool are currently on the toolbar.
        /// </summary>
        private bool AreToolsAdded { get; set; }
        private bool AreToolsCreated { get; set; }

        private wx.ToolBar ToolBar { get; set; }

        /// <summary>
        /// Stops the control from creating its own wx control, makes the toolbar large and makes
        /// item 5 stretchable.
        /// </summary>
        public void BeforeCreateControl(Control Control)
        {
            ((UserControl)Control).WillCreateWxWidgetsControl = false;
          
            ((XToolbar)Control.Controls["toolbar"]).ToolBarType = ToolBarType.Large;

            ((XToolbar)Control.Controls["toolbar"]).Items[5].Style = XToolbarStyle.Stretchable;            
        }

        public void AfterCreateControl(Control Control)
        {
            ToolBar = (wx.ToolBar)Control.Controls["toolbar"].WxWidgetsControl;
            BuyItem = ((XToolbar)Control.Controls["toolbar"]).Items[7];

            // Both handlers run once to match the current state before they are subscribed for
            // later changes.
            AccountChanged();
            ApplyFlaterateInfo();


            Nntp.AppEvents.FlatrateChanged += ApplyFlaterateInfo;
            Nntp.AppEvents.AccountChanged += AccountChanged;
        }

        private void AccountChanged()
        {
            wx.ToolBarTool tool =  ToolBar.FindById((int)BuyItem.WxWidgetsID);

            // A tool that is found by ID but has a zero native pointer is treated as not present.
            if (tool != null && tool.ObjectPointer== IntPtr.Zero)
            {
                tool = null;
            }

            if (Nntp.AppConfig.Instance.IsTrialAccount)
            {
                if (tool == null)
                {
                    if (BuyItem.WxWidegtsTool == null)
                    {
                        // Inserts the Buy tool at position 7, not as a toggle, using its image for
                        // both bitmap arguments, and caches the returned tool.
                        BuyItem.WxWidegtsTool = ToolBar.InsertTool(7, BuyItem.WxWidgetsID, BuyItem.Image.ConvertToBitmap(), BuyItem.Image.ConvertToBitmap(), false, null, string.Empty, string.Empty);                        
                    }
                    else
                    {
                        BuyItem.WxWidegtsTool = tool;
                    }

                    ToolBar.Realize();
                }
                else
                {
                    // The tool is already on the toolbar, so it is only cached if nothing is
                    // cached yet.
                    if (BuyItem.WxWidegtsTool == null)
                    {
                        BuyItem.WxWidegtsTool = tool;
                    }
                }
            }
            else
            {
                if (tool != null)
                {
                    ToolBar.RemoveTool(BuyItem.WxWidgetsID);
                    ToolBar.Realize();
                }
            }
        }
        private void ApplyFlaterateInfo()
        {
            try
            {
                if (!Nntp.server.ServerPermission.FlatrateAvailable)
                {
                    if (AreToolsAdded)
                    {
                        // The separator and tool objects are only detached here and kept, so they
                        // can be added again later without being rebuilt.
                        ToolBar.RemoveTool(Separator.ID);
                        ToolBar.RemoveTool(DownloadMode.ID);
                        AreToolsAdded = false;
                    }
                }
                else
                {
                    if (!AreToolsCreated)
                    {
                        // A 170x32 container holds both buttons, each 85x32, placed side by side
                        // at x 0 and x 85.
                        wx.Control freeHighspeedContainer = new wx.Control(ToolBar, wx.Window.UniqueID, new System.Drawing.Point(0, 20), new System.Drawing.Size(170, 32), 0, string.Empty);

                        Free = new wx.BitmapToggleButton(freeHighspeedContainer, wx.Window.UniqueID, NntpApp.Images.HybridFree.ConvertToBitmap(), new System.Drawing.Point(0, 0), new System.Drawing.Size(85, 32), 0x02000000u);
                        Highspeed = new wx.BitmapToggleButton(freeHighspeedContainer, wx.Window.UniqueID, NntpApp.Images.HybridHighspeed.ConvertToBitmap(), new System.Drawing.Point(85, 0), new System.Drawing.Size(85, 32), 0x02000000u);


                        Separator = ToolBar.AddStretchableSpace();
                        DownloadMode = ToolBar.AddControl(freeHighspeedContainer, "ZalraDor HybridRate");
                        DownloadMode.Label = "ZalraDor HybridRate";

                        ToolBar.Realize();

                        // Toggle events are bound only in this first-build branch, so re-adding
                        // the tools later does not bind them again.
                        Free.EVT_TOGGLEBUTTON(Free.ID, Handle_Free_EVT_BUTTON);
                        Highspeed.EVT_TOGGLEBUTTON(Highspeed.ID, Handle_Highspeed_EVT_BUTTON);
                      
                        AreToolsCreated = true;
                        AreToolsAdded = true;
                    }

                    // Re-adds the kept separator and tool after an earlier removal.
                    if (!AreToolsAdded)
                    {
                        ToolBar.AddTool(Separator);
                        ToolBar.AddTool(DownloadMode);
                        AreToolsAdded = true;


                        ToolBar.Realize();
                    }

                    // Exactly one button is shown pressed: Free when the flatrate is activated in
                    // the config, Highspeed otherwise.
                    bool free = Nntp.AppConfig.Instance.GetFlatrateActivated();

                    Free.Value = free;
                    Highspeed.Value = !free;
                }
            }
            catch (Exception ex)
            {
                // Any failure during the update is logged and not rethrown to the event source.
                Nntp.AppLog.Log("Flatrate changed", ex);
            }
        }

        private void Handle_Free_EVT_BUTTON(object Sender, wx.Event E)
        {
            Nntp.AppCommands.Instance.SetFlatrateActivated(true, true);
            // Clicking an already pressed toggle unpresses it, and setting it back keeps the
            // chosen mode pressed. The other button is not touched here.
            if (!Free.Value)
            {
                Free.Value = true;
            }
        }
        private void Handle_Highspeed_EVT_BUTTON(object Sender, wx.Event E)
        {
            // Mirrors the Free handler, but sends false for the flatrate and keeps Highspeed
            // pressed.
            Nntp.AppCommands.Instance.SetFlatrateActivated(false, true);
            if (!Highspeed.Value)
            {
                Highspeed.Value = true;
            }
        }

	}
}
