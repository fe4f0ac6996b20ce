/*
 * Chat preferences are loaded from AppConfig.Instance into this tab's controls and written back on
 * save. CfgLoad fills the controls and records the stored nickname and register flag. CfgSave
 * handles the nickname first, then writes every other option and persists the configuration. The
 * userColor field is shared state: it is read from config, replaced by the color dialog, reset
 * when colors are switched off, and saved. The admin-invisible option is shown, loaded and saved
 * only when Program.IsChatAdmin is true.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using NntpApp;
using NntpApp.config;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.nntp.config;
using NntpApp.nntp.chat;

namespace ZalraDor.config {
public class ConfigTabChat : ConfigTab {
    static XResource res = new XResource("ZalraDor.config.ConfigTabChat");
    /// <summary>
    /// Starts at the default color, is overwritten by CfgLoad, and is the value CfgSave stores.
    /// </summary>
    XColor userColor;

    /// <summary>
    /// Snapshot taken in CfgLoad that SaveNickname compares against, so unchanged nickname settings
    /// are not written again.
    /// </summary>
    string loadedNickname;
    bool loadedRegister;

    CheckBox cfgShowEnterLeaves;
    CheckBox cfgRegister;
    CheckBox cfgNecessary;
    TextBox cfgNickname;
    Label cfgNicknameLbl;
    Label cfgChatHistory;
    Label cfgNicknameInfo;
    CheckBox cfgColors;
    Label cfgChatColorLbl;
    LinkLabel cfgLinkHelp;
    CheckBox cfgPrivateMessageSound;
    CheckBox cfgAdminInvisible;
    CheckBox cfgTimestamp;
    CheckBox cfgShowRenameGarnefen;
    CheckBox cfgMinimizePrivateMsgs;
    CheckBox cfgShowCommentsInOtherLanguages;
    System.ComponentModel.Container components;

    public ConfigTabChat() {
        userColor = ChatUtil.DefaultUserColor;
        loadedNickname = null;
        loadedRegister = false;
        components = null;
        InitializeComponent();
        // Must run after InitializeComponent, because the checkbox does not exist before it.
        cfgAdminInvisible.Visible = Program.IsChatAdmin;
        WinUtil.Translate(res, cfgNicknameLbl, cfgRegister, cfgAdminInvisible, cfgChatHistory, cfgNecessary, cfgShowEnterLeaves, cfgShowRenameGarnefen, cfgColors, cfgNicknameInfo, cfgChatColorLbl, cfgLinkHelp, cfgPrivateMessageSound, cfgTimestamp, cfgMinimizePrivateMsgs, cfgShowCommentsInOtherLanguages);
        // The designer sets an empty LinkArea. It is widened here after translation so that the
        // whole translated text becomes the link.
        cfgLinkHelp.LinkArea = new LinkArea(0, cfgLinkHelp.Text.Length);
        cfgNickname.MaxLength = 12;
    }
  
    public override void CfgLoad() {
        string nick = ChatUtil.GetNickname();
        loadedNickname = nick;
        if (nick != null) {
            this.cfgNickname.Text = nick;
        }
        // The chained assignment also records the loaded flag for the change check in
        // SaveNickname.
        cfgRegister.Checked = loadedRegister = AppConfig.Instance.GetChatRegisterNickname();

        cfgNecessary.Checked = AppConfig.Instance.GetChatComments();
        cfgShowEnterLeaves.Checked = AppConfig.Instance.GetChatShowEnterLeaves();
        cfgColors.Checked = AppConfig.Instance.GetUseChatColors();
        this.userColor = AppConfig.Instance.GetChatColor();
        this.cfgChatColorLbl.ForeColor = WinUtil.ToColor(this.userColor);
        this.cfgPrivateMessageSound.Checked = AppConfig.Instance.GetPrivateMessageSound();
        if (Program.IsChatAdmin) {
            this.cfgAdminInvisible.Checked = AppConfig.Instance.GetChatAdminInvisible();
        }
        // The color preview label shows the nickname in the chosen color.
        cfgChatColorLbl.Text = cfgNickname.Text;
        cfgTimestamp.Checked = AppConfig.Instance.GetChatTimestamp();
        cfgShowRenameGarnefen.Checked = AppConfig.Instance.GetChatShowRenameGarnefen();
        cfgMinimizePrivateMsgs.Checked = AppConfig.Instance.GetPrivateMsgMimimized();
        cfgShowCommentsInOtherLanguages.Checked = AppConfig.Instance.GetShowCommentsInOtherLanguages();
    }

    public override void CfgSave() {
        // This runs first, so an invalid nickname throws before any other setting is written or
        // Save is called.
        SaveNickname();

        AppConfig.Instance.SetChatComments(cfgNecessary.Checked);
        AppConfig.Instance.SetChatShowEnterLeaves(cfgShowEnterLeaves.Checked);
        AppConfig.Instance.SetUseChatColors(cfgColors.Checked);
        AppConfig.Instance.SetChatColor(this.userColor);
        AppConfig.Instance.SetPrivateMessageSound(cfgPrivateMessageSound.Checked);
        AppConfig.Instance.SetChatTimestamp(cfgTimestamp.Checked);
        AppConfig.Instance.SetChatShowRenameGarnefen(cfgShowRenameGarnefen.Checked);
        AppConfig.Instance.SetPrivateMsgMinimized(cfgMinimizePrivateMsgs.Checked);
        AppConfig.Instance.SetShowCommentsInOtherLanguages(cfgShowCommentsInOtherLanguages.Checked);
        if (Program.IsChatAdmin) {
            AppConfig.Instance.SetChatAdminInvisible(cfgAdminInvisible.Checked);
        }
        AppConfig.Instance.Save();
    }

    void SaveNickname() {
        string nickname = cfgNickname.Text;
        bool register = cfgRegister.Checked;
        
        nickname = ChatUtil.NormalizeNickname(nickname);
        // A null result from normalization aborts the whole save with an error tied to the
        // nickname box.
        if (nickname == null) throw new ConfigException(res.GetString("cfgNicknameErr"), cfgNickname);
        if (nickname != null) {
            // Writes only on a change. For example, if "Bob" was loaded and normalizes to "Bob"
            // with the register box untouched, nothing is written.
            if (loadedNickname != nickname || loadedRegister != register) {
                AppConfig.Instance.SetChatRegisterNickname(register);
                ChatUtil.SetNickname(nickname);
                ChatUtil.SetServerNickname(nickname);
            }
        }
    }

    public override void CfgSelected() {
        // The nickname box gets focus only when the dialog was opened for the chat target.
        if (target == ConfigTarget.Chat) cfgNickname.Focus();
    }

    protected override void Dispose(bool disposing) {
        // The constructor leaves components null, so this branch runs only if something assigns
        // it.
        if (disposing && (components != null)) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Builds and places the controls. Many of them start hidden, and the Load event is wired to
    /// OnLoad for the final layout.
    /// </summary>
    void InitializeComponent() {
        this.cfgShowEnterLeaves = new System.Windows.Forms.CheckBox();
        this.cfgRegister = new System.Windows.Forms.CheckBox();
        this.cfgNecessary = new System.Windows.Forms.CheckBox();
        this.cfgNickname = new System.Windows.Forms.TextBox();
        this.cfgNicknameLbl = new System.Windows.Forms.Label();
        this.cfgChatHistory = new System.Windows.Forms.Label();
        this.cfgNicknameInfo = new System.Windows.Forms.Label();
        this.cfgColors = new System.Windows.Forms.CheckBox();
        this.cfgChatColorLbl = new System.Windows.Forms.Label();
        this.cfgLinkHelp = new System.Windows.Forms.LinkLabel();
        this.cfgPrivateMessageSound = new System.Windows.Forms.CheckBox();
        this.cfgAdminInvisible = new System.Windows.Forms.CheckBox();
        this.cfgTimestamp = new System.Windows.Forms.CheckBox();
        this.cfgShowRenameGarnefen = new System.Windows.Forms.CheckBox();
        this.cfgMinimizePrivateMsgs = new System.Windows.Forms.CheckBox();
        this.cfgShowCommentsInOtherLanguages = new System.Windows.Forms.CheckBox();
        this.SuspendLayout();
        
        
        this.cfgShowEnterLeaves.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.cfgShowEnterLeaves.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgShowEnterLeaves.Location = new System.Drawing.Point(24, 128);
        this.cfgShowEnterLeaves.Name = "cfgShowEnterLeaves";
        this.cfgShowEnterLeaves.Size = new System.Drawing.Size(592, 24);
        this.cfgShowEnterLeaves.TabIndex = 4;
        this.cfgShowEnterLeaves.Text = "Benutzer melden, die den Chat betreten/verlassen";
        this.cfgShowEnterLeaves.Visible = false;
        
        
        this.cfgRegister.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.cfgRegister.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgRegister.Location = new System.Drawing.Point(224, 24);
        this.cfgRegister.Name = "cfgRegister";
        this.cfgRegister.Size = new System.Drawing.Size(132, 24);
        this.cfgRegister.TabIndex = 2;
        this.cfgRegister.Text = "Spitznamen registrieren";
        
        
        
        this.cfgNecessary.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.cfgNecessary.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgNecessary.Location = new System.Drawing.Point(24, 100);
        this.cfgNecessary.Name = "cfgNecessary";
        this.cfgNecessary.Size = new System.Drawing.Size(592, 24);
        this.cfgNecessary.TabIndex = 3;
        this.cfgNecessary.Text = "Kommentar bei wichtigen Ereignissen anhängen (Download, Upload, ...)";
        this.cfgNecessary.Visible = false;
        
        
        this.cfgNickname.Location = new System.Drawing.Point(72, 24);
        this.cfgNickname.MaxLength = 12;
        this.cfgNickname.Name = "cfgNickname";
        this.cfgNickname.Size = new System.Drawing.Size(128, 20);
        this.cfgNickname.TabIndex = 1;
        
        
        this.cfgNicknameLbl.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgNicknameLbl.Location = new System.Drawing.Point(24, 24);
        this.cfgNicknameLbl.Name = "cfgNicknameLbl";
        this.cfgNicknameLbl.Size = new System.Drawing.Size(48, 24);
        this.cfgNicknameLbl.TabIndex = 31;
        this.cfgNicknameLbl.Text = "Spitzname:";
        this.cfgNicknameLbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        
        
        this.cfgChatHistory.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgChatHistory.Location = new System.Drawing.Point(24, 56);
        this.cfgChatHistory.Name = "cfgChatHistory";
        this.cfgChatHistory.Size = new System.Drawing.Size(612, 32);
        this.cfgChatHistory.TabIndex = 30;
        this.cfgChatHistory.Text = "Dies ist der Name, unter dem Sie im Chat erscheinen. Alle Systembenutzer können auch auf private Nachrichten antworten, die vor weniger als 60 Minuten gesendet wurden";
        
        
        this.cfgNicknameInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgNicknameInfo.Location = new System.Drawing.Point(40, 216);
        this.cfgNicknameInfo.Name = "cfgNicknameInfo";
        this.cfgNicknameInfo.Size = new System.Drawing.Size(196, 23);
        this.cfgNicknameInfo.TabIndex = 36;
        this.cfgNicknameInfo.Text = "Sämtliche Nachrichten erscheinen unter dem Namen:";
        this.cfgNicknameInfo.Visible = false;
        
        
        this.cfgColors.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.cfgColors.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgColors.Location = new System.Drawing.Point(24, 184);
        this.cfgColors.Name = "cfgColors";
        this.cfgColors.Size = new System.Drawing.Size(588, 24);
        this.cfgColors.TabIndex = 6;
        this.cfgColors.Text = "Farben im Chat verwenden";
        this.cfgColors.Visible = false;
        this.cfgColors.CheckedChanged += new System.EventHandler(this.ColorChanged);
        
        
        this.cfgChatColorLbl.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgChatColorLbl.Location = new System.Drawing.Point(236, 216);
        this.cfgChatColorLbl.Name = "cfgChatColorLbl";
        this.cfgChatColorLbl.Size = new System.Drawing.Size(92, 23);
        this.cfgChatColorLbl.TabIndex = 38;
        this.cfgChatColorLbl.Text = "User123";
        this.cfgChatColorLbl.TextAlign = System.Drawing.ContentAlignment.TopCenter;
        this.cfgChatColorLbl.Visible = false;
        
        
        this.cfgLinkHelp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgLinkHelp.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
        this.cfgLinkHelp.LinkColor = System.Drawing.Color.DarkBlue;
        this.cfgLinkHelp.Location = new System.Drawing.Point(332, 216);
        this.cfgLinkHelp.Name = "cfgLinkHelp";
        this.cfgLinkHelp.Size = new System.Drawing.Size(172, 23);
        this.cfgLinkHelp.TabIndex = 7;
        this.cfgLinkHelp.Text = "Spitznamenfarbe aussuchen";
        this.cfgLinkHelp.Visible = false;
        this.cfgLinkHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkClicked);
        
        
        this.cfgPrivateMessageSound.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.cfgPrivateMessageSound.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgPrivateMessageSound.Location = new System.Drawing.Point(24, 244);
        this.cfgPrivateMessageSound.Name = "cfgPrivateMessageSound";
        this.cfgPrivateMessageSound.Size = new System.Drawing.Size(600, 24);
        this.cfgPrivateMessageSound.TabIndex = 8;
        this.cfgPrivateMessageSound.Text = "Spiele einen Ton wenn eine neue private Nachricht empfangen wird";
        this.cfgPrivateMessageSound.Visible = false;
        
        
        
        this.cfgAdminInvisible.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.cfgAdminInvisible.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgAdminInvisible.Location = new System.Drawing.Point(360, 24);
        this.cfgAdminInvisible.Name = "cfgAdminInvisible";
        this.cfgAdminInvisible.Size = new System.Drawing.Size(176, 24);
        this.cfgAdminInvisible.TabIndex = 11;
        this.cfgAdminInvisible.Text = "Unsichtbar bleiben (Chatadm.)";
        
        
        this.cfgTimestamp.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.cfgTimestamp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgTimestamp.Location = new System.Drawing.Point(24, 297);
        this.cfgTimestamp.Name = "cfgTimestamp";
        this.cfgTimestamp.Size = new System.Drawing.Size(596, 24);
        this.cfgTimestamp.TabIndex = 10;
        this.cfgTimestamp.Text = "Uhrzeit aller Chat-Nachrichten anzeigen";
        this.cfgTimestamp.Visible = false;
        
        
        this.cfgShowRenameGarnefen.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.cfgShowRenameGarnefen.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        this.cfgShowRenameGarnefen.Location = new System.Drawing.Point(24, 156);
        this.cfgShowRenameGarnefen.Name = "cfgShowRenameGarnefen";
        this.cfgShowRenameGarnefen.Size = new System.Drawing.Size(592, 24);
        this.cfgShowRenameGarnefen.TabIndex = 5;
        this.cfgShowRenameGarnefen.Text = "Dateinamenkorrekturen im Chat melden (durch Chatadmin)";
        this.cfgShowRenameGarnefen.Visible = false;
        
        
        this.cfgMinimizePrivateMsgs.AutoSize = true;
        this.cfgMinimizePrivateMsgs.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.cfgMinimizePrivateMsgs.Location = new System.Drawing.Point(24, 274);
        this.cfgMinimizePrivateMsgs.Name = "cfgMinimizePrivateMsgs";
        this.cfgMinimizePrivateMsgs.Size = new System.Drawing.Size(225, 18);
        this.cfgMinimizePrivateMsgs.TabIndex = 9;
        this.cfgMinimizePrivateMsgs.Text = "Private Nachrichten zToolBar minimieren";
        this.cfgMinimizePrivateMsgs.UseVisualStyleBackColor = true;
        this.cfgMinimizePrivateMsgs.Visible = false;
        
        
        this.cfgShowCommentsInOtherLanguages.AutoSize = true;
        this.cfgShowCommentsInOtherLanguages.FlatStyle = System.Windows.Forms.FlatStyle.System;
        this.cfgShowCommentsInOtherLanguages.Location = new System.Drawing.Point(24, 76);
        this.cfgShowCommentsInOtherLanguages.Name = "cfgShowCommentsInOtherLanguages";
        this.cfgShowCommentsInOtherLanguages.Size = new System.Drawing.Size(243, 18);
        this.cfgShowCommentsInOtherLanguages.TabIndex = 11;
        this.cfgShowCommentsInOtherLanguages.Text = "Kommentare in anderen Sprachen anzeigen";
        this.cfgShowCommentsInOtherLanguages.UseVisualStyleBackColor = true;
        this.Controls.Add(this.cfgShowCommentsInOtherLanguages);
        this.Controls.Add(this.cfgMinimizePrivateMsgs);
        this.Controls.Add(this.cfgShowRenameGarnefen);
        this.Controls.Add(this.cfgTimestamp);
        this.Controls.Add(this.cfgAdminInvisible);
        this.Controls.Add(this.cfgPrivateMessageSound);
        this.Controls.Add(this.cfgChatColorLbl);
        this.Controls.Add(this.cfgNicknameInfo);
        this.Controls.Add(this.cfgLinkHelp);
        this.Controls.Add(this.cfgColors);
        this.Controls.Add(this.cfgShowEnterLeaves);
        this.Controls.Add(this.cfgRegister);
        this.Controls.Add(this.cfgNecessary);
        this.Controls.Add(this.cfgNickname);
        this.Controls.Add(this.cfgNicknameLbl);
        this.Controls.Add(this.cfgChatHistory);
        this.Name = "ConfigTabChat";
        this.Size = new System.Drawing.Size(656, 408);
        this.Load += new System.EventHandler(this.OnLoad);
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    /// <summary>
    /// Turning colors off resets the color to the default. Turning them on keeps the current color.
    /// </summary>
    void ColorChanged(object sender, EventArgs a) {
        if (!cfgColors.Checked) {
            this.userColor = ChatUtil.DefaultUserColor;
            this.cfgChatColorLbl.ForeColor = WinUtil.ToColor(this.userColor);
        }
    }
    
    void OnLoad(object sender, EventArgs a) {
        using (Graphics g = CreateGraphics()) {
            // Layout runs at Load time because measuring text needs a Graphics object for this
            // control.
            WinUtil.FixLayout(g, cfgNicknameLbl, cfgNickname, 8, cfgRegister, 8, cfgAdminInvisible);
            WinUtil.FixLayout(g, cfgNicknameInfo);
            // Chains the preview label after the info label and the link after the preview label,
            // so their positions follow the measured widths.
            this.cfgChatColorLbl.Left = cfgNicknameInfo.Right;
            this.cfgLinkHelp.Left = cfgChatColorLbl.Right;
        }
    }

    /// <summary>
    /// On OK, the picked color is stored and colors are enabled. Checking the box fires
    /// ColorChanged, which keeps the new color because the box is checked. Cancelling changes
    /// nothing except the preview text.
    /// </summary>
    void LinkClicked(object sender, LinkLabelLinkClickedEventArgs a) {
        cfgChatColorLbl.Text = cfgNickname.Text;
        using (SelectChatColorForm f = new SelectChatColorForm()) {
            DialogResult r = f.ShowDialog(this);
            if (r == DialogResult.OK) {
                XColor color = f.SelectedColor;
                this.userColor = color;
                this.cfgChatColorLbl.ForeColor = WinUtil.ToColor(color);
                cfgColors.Checked = true;
            }
        }        
    }
}
}
