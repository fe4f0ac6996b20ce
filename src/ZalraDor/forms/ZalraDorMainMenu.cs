/*
 * Builds the ZalraDor main menu on top of ApplicationMainMenu. InitMenu calls the inherited menu
 * helpers in the order the menus should appear, then adds an administration menu whose items
 * depend on Program.IsAdmin, Program.IsFreezoneAdmin and the developer-features setting.
 * CreateDebugMenu extends the inherited debug menu with test items only while developer features
 * are on. InitEvents links AppEvents.PauseChanged to the color of the inherited miPause item, and
 * the recolor is handed to a thread helper together with this control.
 */
using System.Windows.Forms;
using ZalraDor.nntp;
using NntpApp;
using NntpApp.admin;
using NntpApp.config;
using NntpApp.Properties;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.config;
using NntpApp.nntp.server;
using NntpApp.nntp.update;
using NntpApp.update;
using NntpApp.util;
using ZalraDor.nntp.server;

namespace ZalraDor.forms {
/// <summary>
/// Main menu for ZalraDor. It fills menus from the inherited helpers, adds admin and developer
/// tools by role, and recolors the pause item when the pause state changes.
/// </summary>
public class ZalraDorMainMenu: ApplicationMainMenu {
    // Members
    private System.ComponentModel.IContainer components = null;

    // === Control creation ===================================================

    public ZalraDorMainMenu(): base() {
        InitializeComponent();
    }

    /// <summary>
    /// The calls run in display order, and each AddMenuItem follows the AddMenu or Add...Menu call
    /// for the menu it belongs to, so moving a call can move its item to another menu.
    /// </summary>
    public override void InitMenu() {
        AddFileMenu();
        AddEditMenu();

        // Einstellungen
        AddMenu(resources["menu.tools"]);
        // The returned item is kept in the inherited miConfigure field, while most other items
        // here are added without keeping a reference.
        miConfigure = AddMenuItem(
            resources["menu.tools.configure"],
            Images.Settings,
            delegate { ConfigForm.DoShow(ConfigTarget.CONNECTION); }
        );
        AddMenuItem(
            resources["menu.tools.manageGroupCategories"],
            Images.ScrollAdd,
            delegate { AppCommandsWindowsZalraDor.Instance.ManageGroupCategories(null, false); }
        );
        AddMenuItem(
            resources["menu.tools.manageReadComments"],
            Images.Comments,
            delegate { AppCommandsWindows.Instance.OpenCommentHistory(); }
        );

        // Downloads
        AddDownloadMenu();
        // This entry sits right after AddDownloadMenu and opens the scheduler rather than a
        // download list.
        AddMenuItem(resources["general.downloads"], Images.History, delegate { AppCommandsWindows.Instance.OpenScheduler(); }
        );

        // Bookmarks
        AddBookmarkMenu();

        // Help
        AddMenu(resources.Translate("menu.help"));

        AddMenuItem(resources["menu.help.manual"], resources.TranslateAppName("menu.help.manual"), Images.HelpEarth, delegate { AppCommandsWindowsZalraDor.Instance.OpenManual(); });
        AddMenuItem(resources["menu.help.faq"], Images.QuestionAnswer, delegate { AppCommandsWindowsZalraDor.Instance.ShowFAQ(); });
        // UpdateCheckMode.UserRequest marks this check as started by the user rather than by any
        // automatic check.
        AddMenuItem(resources["menu.help.updateCheck"], Images.HelpEarth, delegate { UpdateCheck.Instance.Run(UpdateCheckMode.UserRequest); });
        AddMenuItem(resources["menu.help.errorDiagnosis"], Images.GearWarning, delegate { AppCommandsWindows.Instance.OpenErrorDiagnosis(); });
        AddMenuItem(resources["menu.help.support"], resources.TranslateAppName("menu.help.support"), Images.HelpEarth, delegate { AppCommandsWindows.Instance.OpenSupportPage(); });
        // The about item is kept in the inherited miAbout field, as the configure item is kept in
        // miConfigure.
        miAbout = AddMenuItem(resources["menu.help.about"], resources["menu.help.about.box"], Images.About, delegate { AppCommandsWindows.Instance.ShowAbout(); });

        // The admin menu exists only for these two roles, and the inner checks are independent.
        // For example, with IsAdmin false, IsFreezoneAdmin true and developer features on, the
        // menu gets only the upload-website item and the server ping item.
        if (Program.IsAdmin || Program.IsFreezoneAdmin) {
            // Administration
            AddMenu("menu.admin");
            if (Program.IsAdmin) {
                AddMenuItem("menu.admin.showMemberLog", "Zeige Log-Datei für Mitgliedsdaten", Images.Text, delegate { (new ZalraDorLogForm()).Show(); });
                AddMenuItem("menu.admin.showActionLog", "Zeige Admin Aktions-Log-Datei", Images.Text, delegate { AppCommandsWindowsZalraDor.Instance.ShowActionLog(); });
                AddMenuItem("menu.admin.showProviderInfo", "Provider-Info", Images.Text, delegate { new ProviderInfoForm().Show(); });
                AddMenuItem("menu.admin.showReleaseManageForm", "Bearbeitungsformular für die Pakete", Images.Text, delegate { new ReleaseManageForm().Show(); });
                AddMenuItem("menu.admin.showAdminAccountForm", "Bearbeitungsformular für die Web-Nutzer", Images.Text, delegate { new AdminAccountForm().Show(); });
            }
            // The wish list of upload websites, for upload admins (nothing else opens it).
            if (Program.IsFreezoneAdmin) {
                AddMenuItem("menu.admin.uploadWebsiteAdmin", Images.Text, delegate { new ZalraDor.upload.UploadWebsiteAdminForm().Show(); });
            }
            // This item needs an admin role and the developer setting together, because it is
            // nested inside the outer role check.
            if (NntpApp.nntp.Settings.DeveloperFeaturesEnabled) {
                AddMenuItem("menu.admin.AdminServerMappings", "Server ping Übersicht", Images.Text, delegate { new AdminServerMappings().Show(); });
            }
        }
    }

    /// <summary>
    /// The base debug menu is built first, so the test items below are appended after its entries.
    /// </summary>
    public override void CreateDebugMenu() {
        base.CreateDebugMenu();

        if(NntpApp.nntp.Settings.DeveloperFeaturesEnabled) {
            AddMenuItem(string.Empty, "Test: Zeige FSK-Info", null, delegate { FSKInfoForm.DoShow(); });
            AddMenuItem(string.Empty, "Test: Zeige Info-Fenster für nicht verfügbares Feature", null, delegate { InfoFeatureNotAvailable.DoShow(DisabledFeature.ChatWritingDisabled); });
            // Despite its label, the handler asks a ZalraDor RpcClient for the public key, stores
            // the key in AppConfig, saves the config and shows the key. The using block disposes
            // the client afterwards, even if one of these steps throws.
            AddMenuItem(string.Empty, "ZalraDor Restart (!!!)", null, delegate {
                using(RpcClient rpc = new RpcClient(RpcClient.ServerType.ZalraDor)) {
                    AppConfig.Instance.PublicKey = rpc.GetPublicKey();
                    AppConfig.Instance.Save();
                    MessageBox.Show(string.Format("Public Key: {0}", AppConfig.Instance.PublicKey));
                }
            });
        }
    }

    /// <summary>
    /// The anonymous handler stays subscribed for as long as AppEvents holds it, because no
    /// reference is kept that could remove it.
    /// </summary>
    public override void InitEvents() {
        AppEvents.PauseChanged += delegate(bool a) { this.UpdatePauseMenuItem(a); };
    }

    /// <summary>
    /// components is never assigned in this class, so the check skips it and only base.Dispose does
    /// any work.
    /// </summary>
    protected override void Dispose(bool disposing) {
        if(disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    // === Methods ===========================================================

    #region Component Designer generated code
    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
        this.SuspendLayout();
        // 
        // ZalraDorMainMenu
        // 
        this.ResumeLayout(false);
    }
    #endregion

    // === Intern ============================================================
    #region Helper

    /// <summary>Updatet die Anzeige des Pausieren-Menüs</summary>
    private void UpdatePauseMenuItem(bool isPaused) {
        // The recolor goes through RunInMainThreadNoWait with this control instead of being set on
        // the thread that raised the event. Blue means paused and black means running.
        ThreadUtilWindows.RunInMainThreadNoWait(this,
            () => { miPause.ForeColor = (isPaused ? System.Drawing.Color.Blue : System.Drawing.Color.Black); }
        );
    }

    #endregion

}
}
