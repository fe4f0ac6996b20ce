/*
 * A Windows Forms dialog that fetches one account by login over RpcClient, shows its fields as
 * key/value rows, and sends one of three account changes for that login. A search stores the
 * returned login and upload state in fields, and the action buttons read those fields, so they
 * only act after a successful search. Editing the login text clears the table and the stored
 * login. Every RPC call goes through AddLog, which marks the form busy, reports any exception and
 * returns whether the call succeeded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NntpApp.nntp.server {
  public class AdminAccountForm : Form {
    /// <summary>
    /// Login returned by the last successful search; null means no account is selected, and each
    /// action handler returns early on null.
    /// </summary>
    private string login = null;
    /// <summary>
    /// Upload state from the last search; btUpload_Click sends its negation.
    /// </summary>
    private bool isUploadEnabled;
    private System.ComponentModel.IContainer components = null;
    private TextBox tbLogin;
    private Button btSearch;
    private Button btRename;
    private Button btChatBan;
    private System.Windows.Forms.Label label2;
    private NntpApp.controls.TableKeyValue table;
    private Button btUpload;
    
    public AdminAccountForm() {
      InitializeComponent();
      InitTable();
      Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
      util.WinUtil.InitColors(this);
    }

    private void InitTable() {
      controls.Table<controls.KeyValue>.Column c;
      c = table.AddColumn("key", "", 125);
      c.AddText((controls.KeyValue kv) => kv.Key);
      c.CanSort = false;
      c = table.AddColumn("value", "", 200);
      c.AddText((controls.KeyValue kv) => kv.Value);
      c.CanSort = false;
    }
    
    private void mCancel_Click(object sender, EventArgs e) {
      Dispose();
    }
    
    private void tbLogin_TextChanged(object sender, EventArgs e) {
      if (table.Items.Count > 0) {
        table.Items = new System.Collections.Generic.List<controls.KeyValue>();
        table.Refresh();
      }
      btSearch.Enabled = util.StringUtil.IsNotEmpty(tbLogin.Text);
      btChatBan.Enabled = false;
      btRename.Enabled = false;
      login = null;
    }
    
    private void btSearch_Click(object sender, EventArgs e) {
      // The prefix check ignores case: "abc" becomes "next-abc", while "NEXT-abc" is sent
      // unchanged. Input that is blank after trimming makes no call.
      string login = tbLogin.Text.Trim();
      if (login == "") return;
      if (!login.ToLower().StartsWith("next-")) {
        login = "next-" + login;
      }
      AdminAccountInfo acc = null;
      // AddLog calls the delegate directly, so acc is set by the time it returns. If the call
      // throws, acc stays null and the "not found" row appears after the error message.
      AddLog(new System.Threading.ThreadStart(() => {
        using (RpcClient client = new RpcClient(RpcClient.ServerType.Forms)) {
          acc = client.GetAccount(login);
        }
      }));
      var rows = new System.Collections.Generic.List<controls.KeyValue>();
      if (acc == null) {
        AddRow(rows, "login", "*** not found ***");
        this.login = null;
        isUploadEnabled = false;
        btChatBan.Enabled = false;
        btRename.Enabled = false;
        btUpload.Enabled = false;
      } else {
        this.login = acc.Login;
        isUploadEnabled = acc.UploadEnabled;
        AddRow(rows, "login", acc.Login);
        AddRow(rows, "found_database", acc.FoundDatabase);
        AddRow(rows, "allow_rename_garnefens", acc.AllowRenameGarnefens);
        AddRow(rows, "allow_thumbnails", acc.AllowThumbnails);
        AddRow(rows, "chat_banned", acc.ChatBanned);
        AddRow(rows, "role", acc.Role);
        AddRow(rows, "pp_type", acc.PPType);
        AddRow(rows, "pp", acc.PP);
        AddRow(rows, "os", acc.OS);
        AddRow(rows, "version", acc.Version);
        AddRow(rows, "trial_expired", acc.TrialExpired);
        AddRow(rows, "found_radius", acc.FoundRadius);
        AddRow(rows, "radius_enabled", acc.RadiusEnabled);
        AddRow(rows, "flatrate", acc.Flatrate);
        // Byte counts are divided by 1,000,000,000, so the unit is the decimal gigabyte.
        AddRow(rows, "bytes_downloaded", acc.BytesDownloaded / 1000000000 + " GB");
        AddRow(rows, "bytes_remaining", acc.BytesRemaining / 1000000000 + " GB");
        AddRow(rows, "bytes_uploaded", acc.BytesUploaded / 1000000000 + " GB");
        AddRow(rows, "upload_enabled", acc.UploadEnabled);
        // Each action is enabled only when it would change something: rename when renaming is not
        // yet allowed, chat-ban clearing when banned, and the upload toggle when FoundRadius is
        // set.
        btRename.Enabled = !acc.AllowRenameGarnefens;
        btChatBan.Enabled = acc.ChatBanned;
        btUpload.Enabled = acc.FoundRadius;
        btUpload.Text = acc.UploadEnabled?"Disable Upload":"Enable Upload"; 
      }
      table.Items = rows;
      table.Refresh();
    }
    
    /// <summary>
    /// The inner finally clears the busy state before the outer catch shows the message, so the
    /// form is never left busy after a failure.
    /// </summary>
    private bool AddLog(System.Threading.ThreadStart a) {
      try {
        util.WinUtil.SetBusy(this, true);
        try {
          a();
        } finally {
          util.WinUtil.SetBusy(this, false);
        }
        return true;
      } catch (Exception ex) {
        MessageBox.Show(this, ex.Message);
        nntp.AppLog.Log(ex);
        return false;
      }
    }
    
    private void AddRow(System.Collections.Generic.List<controls.KeyValue> list, string name, bool val) {
      // Booleans are shown as lowercase "true"/"false".
      AddRow(list, name, !val?"false":"true");
    }

    private void AddRow(System.Collections.Generic.List<controls.KeyValue> list, string name, long val) {
      AddRow(list, name, val.ToString());
    }

    private void AddRow(System.Collections.Generic.List<controls.KeyValue> list, string name, string val) {
      list.Add(new controls.KeyValue(name, val));      
    }
    
    private void btRename_Click(object sender, EventArgs e) {
      if (login == null) return;
      bool res = AddLog(() => {
        using (RpcClient client = new RpcClient(RpcClient.ServerType.Forms)) {
          client.SetAccountAllowRename(login, true);
        }      
      });
      if (res) {
        // The table is not reloaded, so it keeps showing the values from before the change.
        btRename.Enabled = false;
      }
    }
    
    private void btChatBan_Click(object sender, EventArgs e) {
      if (login == null) return;
      bool res = AddLog(() => {
        using (RpcClient client = RpcClient.Edit()) {
          client.SetAccountRemoveChatBan(login);
        }      
      });
      if (res) {
        btChatBan.Enabled = false;
      }      
    }
    
    private void btUpload_Click(object sender, EventArgs e) {
      if (login == null) return;
      bool res = AddLog(() => {
        using (RpcClient client = RpcClient.Edit()) {
          // The button is disabled after success, so a second toggle needs a new search, which
          // also refreshes isUploadEnabled.
          client.SetAccountUploadEnabled(login, !isUploadEnabled);
        }      
      });
      if (res) {
        btUpload.Enabled = false;
      } 
    }
    
    /// <summary>
    /// Escape closes the dialog without going through the default key handling.
    /// </summary>
    protected override bool ProcessDialogKey(Keys keyData) {
      if (keyData == Keys.Escape) {
        Close();
        return true;
      }
      return base.ProcessDialogKey(keyData);
    }
        
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		
    /// <summary>
    /// AcceptButton is btSearch, so Enter runs a search. The three action buttons start disabled
    /// until a search enables them.
    /// </summary>
    private void InitializeComponent() {
      this.tbLogin = new TextBox();
      this.btSearch = new Button();
      this.btRename = new Button();
      this.btChatBan = new Button();
      this.label2 = new System.Windows.Forms.Label();
      this.btUpload = new Button();
      this.table = new NntpApp.controls.TableKeyValue();
      this.SuspendLayout();

      this.tbLogin.Location = new System.Drawing.Point(53, 13);
      this.tbLogin.Name = "tbLogin";
      this.tbLogin.Size = new System.Drawing.Size(168, 20);
      this.tbLogin.TabIndex = 0;
      this.tbLogin.TextChanged += new System.EventHandler(this.tbLogin_TextChanged);

      this.btSearch.Enabled = false;
      this.btSearch.Location = new System.Drawing.Point(227, 11);
      this.btSearch.Name = "btSearch";
      this.btSearch.Size = new System.Drawing.Size(62, 23);
      this.btSearch.TabIndex = 2;
      this.btSearch.Text = "Search";
      this.btSearch.UseVisualStyleBackColor = true;
      this.btSearch.Click += new System.EventHandler(this.btSearch_Click); 

      this.btRename.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Bottom);
      this.btRename.Enabled = false;
      this.btRename.Location = new System.Drawing.Point(12, 410);
      this.btRename.Name = "btRename";
      this.btRename.Size = new System.Drawing.Size(137, 23);
      this.btRename.TabIndex = 4;
      this.btRename.Text = "Clear Rename Restriction";
      this.btRename.UseVisualStyleBackColor = true;
      this.btRename.Click += new System.EventHandler(this.btRename_Click);
      
      this.btChatBan.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Bottom);
      this.btChatBan.Enabled = false;
      this.btChatBan.Location = new System.Drawing.Point(155, 410);
      this.btChatBan.Name = "btChatBan";
      this.btChatBan.Size = new System.Drawing.Size(114, 23);
      this.btChatBan.TabIndex = 5;
      this.btChatBan.Text = "Clear Chat Ban";
      this.btChatBan.UseVisualStyleBackColor = true;
      this.btChatBan.Click += new System.EventHandler(this.btChatBan_Click);
      
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(11, 17);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(36, 13);
      this.label2.TabIndex = 6;
      this.label2.Text = "Login";
      
      this.btUpload.Anchor = (AnchorStyles)(AnchorStyles.Left | AnchorStyles.Bottom);
      this.btUpload.Enabled = false;
      this.btUpload.Location = new System.Drawing.Point(275, 410);
      this.btUpload.Name = "btUpload";
      this.btUpload.Size = new System.Drawing.Size(98, 23);
      this.btUpload.TabIndex = 8;
      this.btUpload.Text = "Disable Upload";
      this.btUpload.UseVisualStyleBackColor = true;
      this.btUpload.Click += new System.EventHandler(this.btUpload_Click);

      this.table.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right);
      this.table.BackColor = SystemColors.Control;
      this.table.CanChangeSelection = true;
      this.table.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.table.HeaderHeight = 18;
      this.table.ItemHeight = 16;
      this.table.Location = new System.Drawing.Point(14, 40);
      this.table.Name = "table";
      this.table.ScrollBarAlwaysVisible = false;
      this.table.SelectionMode = SelectionMode.One;
      this.table.Size = new System.Drawing.Size(520, 364);
      this.table.TabIndex = 7;
      
      this.AcceptButton = this.btSearch;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(546, 445);
      this.Controls.Add(this.btUpload);
      this.Controls.Add(this.table);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.btChatBan);
      this.Controls.Add(this.btRename);
      this.Controls.Add(this.btSearch);
      this.Controls.Add(this.tbLogin);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AdminAccountForm";
      this.SizeGripStyle = SizeGripStyle.Hide;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "Search Account";
      this.ResumeLayout(false);
      this.PerformLayout();
    }
  }
}
