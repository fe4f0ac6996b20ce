/*
 * Shows two exclusive toolbar items for choosing between flatrate and highspeed download mode,
 * drawn over a stretched background image. The panel refreshes when it loads and whenever the
 * flatrate or account events fire. The refresh rereads ServerPermission.FlatrateAvailable and the
 * configured mode. When flatrate is not available, it hides the logo and the toolbar; otherwise it
 * checks the one item that matches the configured mode. Event handlers may run off the UI thread,
 * so they go through the main window's control before touching any control. Clicks only pass the
 * chosen mode to AppCommands; the checked state changes only through the refresh.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.tracking;
using NntpApp.util;

namespace ZalraDor.forms {
  [IgnoreInTrackingPath]
  public class DownloadModePanel : UserControl {
    static XResource resources = 
      new XResource("newsflatrate_chooser.DownloadModePanel");
  
    XToolbarItem flatrateToolbarItem;
    XToolbarItem highspeedToolbarItem;
    
    private NntpApp.controls.XToolbar toolbar;
    private System.ComponentModel.Container components = null;
    
    public DownloadModePanel() {
      InitializeComponent();
      InitializeButton();
      
      if (Partner.Instance.GetShowHybridLogo()) {
        logoPictureBox.Image = (Image)(Images.Get("Hybrid_Logo_45"));
      } else {
        // Without the hybrid logo, the toolbar is centred vertically and then raised by 3. With
        // the designer heights of 64 and 38, this gives (64 - 38) / 2 - 3 = 10.
        toolbar.Top = (Height - toolbar.Height) / 2 - 3;
      }
            
      TrackingManager.Instance.SetLocalizedTrackingResourceForControl(toolbar,
        resources);
    }

    /// <summary>
    /// Relies on the toolbar created by InitializeComponent. The margins of 3 replace the
    /// designer's values of 10 and 5.
    /// </summary>
    private void InitializeButton() {
      this.flatrateToolbarItem = toolbar.AddItem("hybridflatrate", 
        resources, null, Images.HybridFree, 
        HandleClickOnFlatrateItem);
      this.highspeedToolbarItem = toolbar.AddItem("highspeed", 
        resources, null, Images.HybridHighspeed, 
        HandleClickOnHighspeedItem);
        
      toolbar.MarginLeft = 3;
      toolbar.MarginTop = 3;
    }

    protected override void Dispose( bool disposing ) {
      if( disposing && components != null) {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    private void InitializeComponent() {
      this.logoPictureBox = new System.Windows.Forms.PictureBox();
      this.toolbar = new NntpApp.controls.XToolbar();
      ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
      this.SuspendLayout();
      // 
      // logoPictureBox
      // 
      this.logoPictureBox.BackColor = System.Drawing.Color.Transparent;
      this.logoPictureBox.Location = new System.Drawing.Point(17, 1);
      this.logoPictureBox.Name = "logoPictureBox";
      this.logoPictureBox.Size = new System.Drawing.Size(169, 20);
      this.logoPictureBox.TabIndex = 1;
      this.logoPictureBox.TabStop = false;
      // 
      // toolbar
      // 
      this.toolbar.BoundsSpacing = 2;
      this.toolbar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.toolbar.ItemSpacing = 10;
      this.toolbar.Location = new System.Drawing.Point(19, 20);
      this.toolbar.MarginBottom = 5;
      this.toolbar.MarginLeft = 10;
      this.toolbar.MarginRight = 10;
      this.toolbar.MarginTop = 5;
      this.toolbar.Name = "toolbar";
      this.toolbar.Size = new System.Drawing.Size(169, 38);
      this.toolbar.TabIndex = 2;
      // 
      // DownloadModePanel
      // 
      this.Controls.Add(this.toolbar);
      this.Controls.Add(this.logoPictureBox);
      this.Name = "DownloadModePanel";
      this.Size = new System.Drawing.Size(205, 64);
      this.Load += new System.EventHandler(this.DownloadModePanel_Load);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.DownloadModePanel_Paint);
      ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
      this.ResumeLayout(false);

    }

    private void DownloadModePanel_Paint(object sender, 
      System.Windows.Forms.PaintEventArgs e) {
      
      // The image is stretched to fill the whole client area. If no image is available, nothing is
      // drawn.
      Image bgImage = (Image)(NntpApp.Images.Background2);
      if (bgImage != null) {
        e.Graphics.DrawImage(bgImage, this.ClientRectangle);
      }
    }
    
    private PictureBox logoPictureBox;

    //
    // Handle the AppEvents
    //
    private void DownloadModePanel_Load(object sender, EventArgs e) {
      AppLog.Log("DownloadModePanel.handleLoad()");
                
      // Syncs the items with the current state once before subscribing, because the events only
      // report later changes.
      HandleFlatrateChanged();        
                                                    
      AppEvents.FlatrateChanged += new FlatrateChangedHandler(this.HandleFlatrateChanged);
      AppEvents.AccountChanged += new AccountChangedHandler(HandleAccountChanged);     
      
    }
        
    private void HandleAccountChanged() {
      HandleFlatrateChanged();  
    }
          
    private void HandleFlatrateChanged() {
      try {
        if (WinUtil.MainWindow.GetControl().InvokeRequired) {
          // Invoke blocks until the UI thread has run the update. Any exception from it is logged
          // and dropped here, and is not passed on to whoever raised the event.
          WinUtil.MainWindow.GetControl().Invoke(new System.Threading.ThreadStart(InternalHandleFlatrateChanged));
        }
        else {
          InternalHandleFlatrateChanged();
        }
      }
      catch (Exception e) {
        AppLog.Log("FlatrateChanged", e);
      }
    }
        
    private void InternalHandleFlatrateChanged() {         
      try {
      
        AppLog.Log("DownloadModePanel.InternalHandleFlatrateChanged " + ServerPermission.FlatrateAvailable);
                                                          
        if (!ServerPermission.FlatrateAvailable) {
          logoPictureBox.Visible = false;
          toolbar.Visible = false;
        }
        else {
          logoPictureBox.Visible = true;
          toolbar.Visible = true;
                      
          // Exactly one of the two items ends up checked.
          bool isFlatrateMode = AppConfig.Instance.GetFlatrateActivated();
          flatrateToolbarItem.Checked = isFlatrateMode;
          highspeedToolbarItem.Checked = !isFlatrateMode;              
        }    
        
        toolbar.Invalidate();
      }
      catch (Exception e) {
        AppLog.Log("HandleFLatrateChanged()", e);
      }
    }    
        
    private void HandleClickOnFlatrateItem(object sender, EventArgs args) {  
      AppCommands.Instance.SetFlatrateActivated(true, true);
    }

    private void HandleClickOnHighspeedItem(object sender, EventArgs args) {      
      AppCommands.Instance.SetFlatrateActivated(false, true);
    }

    
  }
}
