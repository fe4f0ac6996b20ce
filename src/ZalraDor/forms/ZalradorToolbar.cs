/*
 * Provides the ZalraDor toolbar: a UserControl holding one XToolbar whose items each call an
 * AppCommands method. The constructor needs InitializeComponent to create the XToolbar before any
 * item is added. Two items are kept in fields: trialButton, which is shown only for trial accounts
 * and is refreshed on AccountChanged, and flatrateButton, the pause toggle, whose checked state
 * follows PauseChanged. The toolbar is repainted only when one of these states changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ZalraDor.nntp;
using NntpApp;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.tracking;
using NntpApp.util;
using NntpApp.Properties;

namespace ZalraDor.forms {
[IgnoreInTrackingPath]
public class ZalradorToolbar : UserControl {
    // Constants
    private static XResource text = new XResource("toolbar");

    // Members
    private XToolbarItem trialButton;
    /// <summary>
    /// Despite its name, this field holds the pause item, and UpdatePauseButton reads and sets its
    /// Checked state.
    /// </summary>
    private XToolbarItem flatrateButton;
    private XToolbar toolbar;
    private System.ComponentModel.IContainer components = null;

    // === Control creation ===================================================

    public ZalradorToolbar() {
        // This call is required by the Windows.Forms Designer.
        InitializeComponent();

        // toolbar already exists at this point because InitializeComponent created it. Moving
        // these calls above InitializeComponent would dereference null.
        toolbar.DefaultStyle = XToolbarStyle.ImageLeft;
        toolbar.AddItem("tool.newsgroups", text, text["tool.newsgroups"], Images.ToolbarNewsgroups, delegate { AppCommandsWindowsZalraDor.Instance.OpenGroupListTab(); });
        toolbar.AddItem("tool.search", text, text["tool.search"], Images.ToolbarSearch, delegate { AppCommandsWindows.Instance.OpenSearchTab(); });
        toolbar.AddItem("tool.upload", text, text["tool.upload"], Images.ToolbarTransferlist, delegate { AppCommandsWindows.Instance.OpenQueueTab(); });
        toolbar.AddItem("tool.bettermemail", text, text["tool.bettermemail"], Images.ToolbarWizard, delegate { AppCommandsWindows.Instance.OpenAutoDownloadTab(); });
        // Each label's key is its item's name; the pause button's is "tool.pause.on". It is kept in
        // a field so pause events can check or uncheck it.
        flatrateButton = toolbar.AddItem(
            "tool.pause", text, text["tool.pause.on"],
            Images.ToolbarPause,
            delegate { AppCommandsWindowsZalraDor.Instance.TogglePaused(); }
        );
        toolbar.AddItem("tool.downloads", text, text["tool.downloads"], Images.ToolbarFiles, delegate { AppCommandsWindows.Instance.OpenDownloadHistoryTab(); });
        toolbar.AddItem("tool.configuration", text, text["tool.configuration"], Images.ToolbarSettings, delegate { AppCommandsWindows.Instance.ShowConfigForm(); });
        // The buy item is kept so that UpdateTrialState can show or hide it.
        trialButton = toolbar.AddItem("tool.buyFull", text, text["tool.buyFull"], Images.ToolbarOrder, delegate { AppCommandsWindowsZalraDor.Instance.OpenBuy(); });
        toolbar.AddItem("tool.memberArea", text, text["tool.memberArea"], Images.ToolbarMemberArea, delegate { AppCommandsWindowsZalraDor.Instance.OpenMemberArea(); });
        toolbar.AddItem("tool.help", text, text["tool.help"], Images.ToolbarHelp, delegate { AppCommandsWindowsZalraDor.Instance.OpenSupportPage(); });

        // The background image and spacing are set after all items are added.
        this.toolbar.BackgroundImage = Images.Background2;
        this.toolbar.MarginBottom = 7;
        this.toolbar.ItemSpacing = 18;

        // This runs once so the buy item is correct before the first AccountChanged event. It must
        // come after trialButton is assigned, or it would throw.
        UpdateTrialState();

        AppEvents.AccountChanged += delegate { this.UpdateTrialState(); };
        // The pause state is first applied when PauseChanged is raised, because the constructor
        // does not call UpdatePauseButton. The update is passed to RunInMainThreadNoWait with this
        // control rather than run on the raising thread.
        AppEvents.PauseChanged += delegate(bool a) { ThreadUtilWindows.RunInMainThreadNoWait(this, () => this.UpdatePauseButton(a)); };
    }

    /// <summary>
    /// components stays null because InitializeComponent never creates it, so only base.Dispose
    /// releases anything.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if(disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    // === Methods ===========================================================

    private void UpdatePauseButton(bool isPaused) {
        // The item changes and the toolbar repaints only when the state differs. For example,
        // Checked false with isPaused true sets Checked to true and invalidates, while a second
        // true event does nothing.
        if(flatrateButton.Checked != isPaused) {
            flatrateButton.Checked = isPaused;
            this.toolbar.Invalidate();
        }
    }

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
        this.toolbar = new XToolbar();
        this.SuspendLayout();
        // 
        // toolbar
        // 
        this.toolbar.Dock = DockStyle.Right;
        this.toolbar.Location = new System.Drawing.Point(0, 0);
        this.toolbar.Name = "XdE6vvcq4l";
        this.toolbar.Size = new System.Drawing.Size(840, 80);
        this.toolbar.TabIndex = 0;
        this.Controls.Add(this.toolbar);
        // 
        // ZalradorToolbar
        // 
        this.Name = "ZalradorToolbar";
        this.Size = new System.Drawing.Size(840, 80);
        this.ResumeLayout(false);
    }
    #endregion

    // === Events ===============================================

    private void UpdateTrialState() {
        // The buy item is visible only while the account is a trial account, and Invalidate
        // repaints the toolbar so the change shows.
        trialButton.Visible = AppConfig.Instance.IsTrialAccount;
        this.toolbar.Invalidate();
    }

    #region Methodenaufrufe für die Buttons im Toolbar

    private void On_cbFlatrate_Checked(object sender, EventArgs ea) {
        AppCommands.Instance.SetFlatrateActivated(true, true);
    }
    private void On_cbFlatrate_Unchecked(object sender, EventArgs ea) {
        AppCommands.Instance.SetFlatrateActivated(false, true);
    }

    private void On_bgPanel_Paint(object sender, PaintEventArgs ea) {
        Image image = Images.Background2;
        if(image != null) {
            ea.Graphics.DrawImage(image, this.ClientRectangle);
        }
    }
    // - Normaler Umgang mit dem Programm ---------------------------
    private void event_showGroupList(object sender, EventArgs ea) {
        AppCommandsWindowsZalraDor.Instance.OpenGroupListTab();
    }
    private void event_openUploader(object sender, EventArgs ea) {
        AppCommandsWindowsZalraDor.Instance.OpenUploadTab();
    }
    private void event_start_search(object sender, EventArgs ea) {
        AppCommandsWindows.Instance.OpenSearchTab();
    }
    private void event_sperren_entsperren(object sender, EventArgs ea) {
        AppCommandsWindowsZalraDor.Instance.TogglePaused();
    }
    private void event_showQueue(object sender, EventArgs ea) {
        AppCommandsWindows.Instance.OpenQueueTab();
    }
    private void event_showDownloadHistory(object sender, EventArgs ea) {
        AppCommandsWindows.Instance.OpenDownloadHistoryTab();
    }
    private void event_showBetterMemail(object sender, EventArgs ea) {
        AppCommandsWindows.Instance.OpenAutoDownloadTab();
    }
    private void event_ShowOrderWindow(object sender, EventArgs ea) {
        AppCommandsWindowsZalraDor.Instance.OpenBuy();
    }

    private void event_showConfigwindow(object sender,EventArgs ea) {
        AppCommandsWindows.Instance.ShowConfigForm();
    }
    private void event_showMemberArea(object sender, EventArgs ea) {
        AppCommandsWindowsZalraDor.Instance.OpenMemberArea();
    }
    private void event_showZalradorSupportWWW(object sender,EventArgs ea) {
        AppCommandsWindowsZalraDor.Instance.OpenSupportPage();
    }
    #endregion
}
}
