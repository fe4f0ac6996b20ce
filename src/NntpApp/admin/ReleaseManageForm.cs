/*
 * An admin window that lists releases held on a server, and creates, changes and deletes them
 * through an admin RPC client, sending the password typed into the form with every call. Connect
 * calls LoadVersionList, which fills the table. Choosing one row copies that release into the edit
 * fields. Update and Delete send whatever those fields hold and then reload the list. The password
 * is kept in a static field, so a form opened later in the same process starts with the last one
 * typed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.update;
using NntpApp.update;
using NntpApp.util;

namespace NntpApp.admin
{
  /// <summary>
  /// Window for managing new releases.
  /// </summary>
  public class ReleaseManageForm : System.Windows.Forms.Form
  {
    /// <summary>
    /// Static so the password outlives this form and is filled in again the next time the form is
    /// opened in the same process.
    /// </summary>
    private static string savedPassword;

    private System.Windows.Forms.TextBox textBoxPassword;
    private System.Windows.Forms.Label labelPassword;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.TextBox textBoxVersion;
    private NntpApp.controls.PlaceholderButton buttonDelete;
    private NntpApp.controls.PlaceholderButton buttonUpdate;
    private System.Windows.Forms.TextBox textBoxOnlyOlder;
    private System.Windows.Forms.CheckBox checkBoxOnlyOlder;
    private System.Windows.Forms.TextBox textBoxSetupPath;
    private System.Windows.Forms.Label label6;
    private NntpApp.controls.PlaceholderButton buttonSelectFile;
    private NntpApp.controls.TableUpdateVersionInfo table;
    private System.Windows.Forms.OpenFileDialog openFileDialog;
    private NntpApp.controls.PlaceholderButton buttonConnect;
    private System.Windows.Forms.ComboBox comboBoxReleaseType;
    private System.Windows.Forms.Label label3;
    private NntpApp.controls.PlaceholderButton buttonClose;
    private NntpApp.controls.PlaceholderButton buttonTest;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.ComboBox comboBoxOS;
    private System.ComponentModel.Container components;

    /// <summary>
    /// Constructor.
    /// </summary>
    public ReleaseManageForm()
    {
      InitializeComponent();
      // These three items are the only release types offered, and Internal is the default.
      // SelectedItem finds its entry by matching against the items added here.
      comboBoxReleaseType.Items.Add(ReleaseTypeComboItem.Internal);
      comboBoxReleaseType.Items.Add(ReleaseTypeComboItem.Beta);
      comboBoxReleaseType.Items.Add(ReleaseTypeComboItem.Official);
      comboBoxReleaseType.SelectedItem = ReleaseTypeComboItem.Internal;

      // Each OS entry shows its variant description. Index 0 makes the first variant the default,
      // so GetSelectedVariant always has an item to cast.
      comboBoxOS.Items.Add(new OSWrapper(ProgramVariant.WindowsWK));
      comboBoxOS.Items.Add(new OSWrapper(ProgramVariant.LinuxKDE));
      comboBoxOS.Items.Add(new OSWrapper(ProgramVariant.LinuxGnome));
      comboBoxOS.Items.Add(new OSWrapper(ProgramVariant.LinuxIntel));
      comboBoxOS.Items.Add(new OSWrapper(ProgramVariant.LinuxPowerPc));
      comboBoxOS.Items.Add(new OSWrapper(ProgramVariant.FreeBsdKDE));
      comboBoxOS.Items.Add(new OSWrapper(ProgramVariant.FreeBsdGnome));
      comboBoxOS.Items.Add(new OSWrapper(ProgramVariant.FreeBsdIntel));
      comboBoxOS.Items.Add(new OSWrapper(ProgramVariant.FreeBsdPower));
      comboBoxOS.SelectedIndex = 0;

      // Setting Text raises TextChanged, which enables the Connect button. That button starts
      // disabled.
      if (savedPassword != null)
      {
        textBoxPassword.Text = savedPassword;
      }
      Icon = WinUtil.MainWindow.GetIcon();

      // No column can be sorted or moved, so the rows stay in the order that ReleaseList returned
      // them.
      Table<UpdateVersionInfo>.Column c = table.AddColumn("version", "Version", 60);
      // colVersion supplies both the version text and its color for each row.
      c.AddTextStyle(colVersion);
      c.CanSort = false;
      c.CanMove = false;
      c.CanResize = false;
      c = table.AddColumn("os", "OS", 125);
      c.CanSort = c.CanMove = false;
      c.AddText(delegate(UpdateVersionInfo inf)
      {
        return PlatformSpecific.GetProgramVariantDescription(inf.Variant);
      });
      c = table.AddColumn("created", "Created", 80);
      c.CanSort = c.CanMove = false;
      c.AddText(delegate(UpdateVersionInfo inf)
      {
        return NntpUtil.FormatDate(inf.Created);
      });
      c = table.AddColumn("updated", "Updated", 80);
      c.CanSort = c.CanMove = false;
      c.AddText(delegate(UpdateVersionInfo inf)
      {
        // Leaves the cell blank when the release was never changed after creation. For example,
        // created at 10:00:20 and modified at 10:00:50 differ by 0.5 minutes, so nothing is shown.
        if (Math.Abs((inf.LastModified - inf.Created).TotalMinutes) < 1)
        {
          return null;
        }
        return NntpUtil.FormatDate(inf.LastModified);
      });

      WinUtil.InitColors(this);
    }

    /// <summary>
    /// Colors the version by release type. Any other type keeps the default color.
    /// </summary>
    private XTextStyle colVersion(UpdateVersionInfo inf)
    {
      // The text is always the version string; only the color depends on the release type.
      XTextStyle s = new XTextStyle(inf.Version);

      if (inf.ReleaseType == ReleaseType.Official)
      {
        s.Color = XColor.DarkRed;
      }
      else if (inf.ReleaseType == ReleaseType.Beta)
      {
        s.Color = XColor.Black;
      }
      else if (inf.ReleaseType == ReleaseType.Internal)
      {
        s.Color = XColor.DarkGray;
      }

      return s;
    }

    /// <summary>
    /// Clean up.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // InitializeComponent never assigns components, so the null check is what keeps this call
        // from throwing.
        if (components != null) components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Method required for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      buttonConnect = new NntpApp.controls.PlaceholderButton();
      textBoxPassword = new System.Windows.Forms.TextBox();
      labelPassword = new System.Windows.Forms.Label();
      textBoxVersion = new System.Windows.Forms.TextBox();
      label1 = new System.Windows.Forms.Label();
      buttonDelete = new NntpApp.controls.PlaceholderButton();
      buttonUpdate = new NntpApp.controls.PlaceholderButton();
      textBoxOnlyOlder = new System.Windows.Forms.TextBox();
      checkBoxOnlyOlder = new System.Windows.Forms.CheckBox();
      textBoxSetupPath = new System.Windows.Forms.TextBox();
      label6 = new System.Windows.Forms.Label();
      buttonSelectFile = new NntpApp.controls.PlaceholderButton();
      openFileDialog = new System.Windows.Forms.OpenFileDialog();
      comboBoxReleaseType = new System.Windows.Forms.ComboBox();
      label3 = new System.Windows.Forms.Label();
      buttonClose = new NntpApp.controls.PlaceholderButton();
      buttonTest = new NntpApp.controls.PlaceholderButton();
      table = new NntpApp.controls.TableUpdateVersionInfo();
      label2 = new System.Windows.Forms.Label();
      comboBoxOS = new System.Windows.Forms.ComboBox();
      SuspendLayout();
      // 
      // buttonConnect
      // 
      buttonConnect.Enabled = false;
      buttonConnect.FlatStyle = System.Windows.Forms.FlatStyle.System;
      buttonConnect.Location = new System.Drawing.Point(232, 10);
      buttonConnect.Name = "buttonConnect";
      buttonConnect.Size = new System.Drawing.Size(64, 23);
      buttonConnect.TabIndex = 1;
      buttonConnect.Text = "Connect";
      buttonConnect.Click += new System.EventHandler(buttonConnect_Click);
      // 
      // textBoxPassword
      // 
      textBoxPassword.Location = new System.Drawing.Point(76, 12);
      textBoxPassword.Name = "textBoxPassword";
      textBoxPassword.PasswordChar = '*';
      textBoxPassword.Size = new System.Drawing.Size(152, 20);
      textBoxPassword.TabIndex = 2;
      textBoxPassword.TextChanged += new System.EventHandler(textBoxPassword_TextChanged);
      // 
      // labelPassword
      // 
      labelPassword.Location = new System.Drawing.Point(12, 12);
      labelPassword.Name = "labelPassword";
      labelPassword.Size = new System.Drawing.Size(64, 24);
      labelPassword.TabIndex = 3;
      labelPassword.Text = "Password:";
      labelPassword.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      // 
      // textBoxVersion
      // 
      textBoxVersion.Location = new System.Drawing.Point(471, 75);
      textBoxVersion.Name = "textBoxVersion";
      textBoxVersion.Size = new System.Drawing.Size(56, 20);
      textBoxVersion.TabIndex = 4;
      // 
      // label1
      // 
      label1.Location = new System.Drawing.Point(413, 75);
      label1.Name = "label1";
      label1.Size = new System.Drawing.Size(52, 23);
      label1.TabIndex = 5;
      label1.Text = "Version:";
      label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // buttonDelete
      // 
      buttonDelete.Enabled = false;
      buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
      buttonDelete.Location = new System.Drawing.Point(538, 269);
      buttonDelete.Name = "buttonDelete";
      buttonDelete.Size = new System.Drawing.Size(64, 23);
      buttonDelete.TabIndex = 10;
      buttonDelete.Text = "Delete";
      buttonDelete.Click += new System.EventHandler(buttonDelete_Click);
      // 
      // buttonUpdate
      // 
      buttonUpdate.Enabled = false;
      buttonUpdate.FlatStyle = System.Windows.Forms.FlatStyle.System;
      buttonUpdate.Location = new System.Drawing.Point(470, 269);
      buttonUpdate.Name = "buttonUpdate";
      buttonUpdate.Size = new System.Drawing.Size(64, 23);
      buttonUpdate.TabIndex = 11;
      buttonUpdate.Text = "Update";
      buttonUpdate.Click += new System.EventHandler(buttonUpdate_Click);
      // 
      // textBoxOnlyOlder
      // 
      textBoxOnlyOlder.Enabled = false;
      textBoxOnlyOlder.Location = new System.Drawing.Point(650, 214);
      textBoxOnlyOlder.Name = "textBoxOnlyOlder";
      textBoxOnlyOlder.Size = new System.Drawing.Size(56, 20);
      textBoxOnlyOlder.TabIndex = 15;
      // 
      // checkBoxOnlyOlder
      // 
      checkBoxOnlyOlder.FlatStyle = System.Windows.Forms.FlatStyle.System;
      checkBoxOnlyOlder.Location = new System.Drawing.Point(471, 214);
      checkBoxOnlyOlder.Name = "checkBoxOnlyOlder";
      checkBoxOnlyOlder.Size = new System.Drawing.Size(184, 24);
      checkBoxOnlyOlder.TabIndex = 17;
      checkBoxOnlyOlder.Text = "Update only if older than version:";
      checkBoxOnlyOlder.CheckedChanged += new System.EventHandler(checkBoxOnlyOlder_CheckedChanged);
      // 
      // textBoxSetupPath
      // 
      textBoxSetupPath.Location = new System.Drawing.Point(470, 185);
      textBoxSetupPath.Name = "textBoxSetupPath";
      textBoxSetupPath.Size = new System.Drawing.Size(269, 20);
      textBoxSetupPath.TabIndex = 19;
      // 
      // label6
      // 
      label6.Location = new System.Drawing.Point(401, 185);
      label6.Name = "label6";
      label6.Size = new System.Drawing.Size(64, 23);
      label6.TabIndex = 20;
      label6.Text = "Setup File:";
      label6.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // buttonSelectFile
      // 
      buttonSelectFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
      buttonSelectFile.Location = new System.Drawing.Point(745, 185);
      buttonSelectFile.Name = "buttonSelectFile";
      buttonSelectFile.Size = new System.Drawing.Size(56, 23);
      buttonSelectFile.TabIndex = 21;
      buttonSelectFile.Text = "Select";
      buttonSelectFile.Click += new System.EventHandler(buttonSelectFile_Click);
      // 
      // comboBoxReleaseType
      // 
      comboBoxReleaseType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      comboBoxReleaseType.Location = new System.Drawing.Point(471, 105);
      comboBoxReleaseType.Name = "comboBoxReleaseType";
      comboBoxReleaseType.Size = new System.Drawing.Size(76, 21);
      comboBoxReleaseType.TabIndex = 24;
      // 
      // label3
      // 
      label3.Location = new System.Drawing.Point(413, 105);
      label3.Name = "label3";
      label3.Size = new System.Drawing.Size(52, 23);
      label3.TabIndex = 25;
      label3.Text = "Release:";
      label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // buttonClose
      // 
      buttonClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      buttonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
      buttonClose.Location = new System.Drawing.Point(759, 397);
      buttonClose.Name = "buttonClose";
      buttonClose.Size = new System.Drawing.Size(64, 23);
      buttonClose.TabIndex = 26;
      buttonClose.Text = "Close";
      buttonClose.Click += new System.EventHandler(buttonClose_Click);
      // 
      // buttonTest
      // 
      buttonTest.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
      buttonTest.FlatStyle = System.Windows.Forms.FlatStyle.System;
      buttonTest.Location = new System.Drawing.Point(672, 397);
      buttonTest.Name = "buttonTest";
      buttonTest.Size = new System.Drawing.Size(64, 23);
      buttonTest.TabIndex = 27;
      buttonTest.Text = "Test";
      buttonTest.Click += new System.EventHandler(buttonTest_Click);
      // 
      // table
      // 
      table.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
      table.BackColor = System.Drawing.SystemColors.Control;
      table.CanChangeSelection = true;
      table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      table.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      table.HeaderHeight = 18;
      table.ItemHeight = 16;
      table.LayerFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      table.Location = new System.Drawing.Point(12, 48);
      table.Name = "table";
      table.ScrollBarAlwaysVisible = false;
      table.SelectionHeight = 16;
      table.SelectionMode = System.Windows.Forms.SelectionMode.One;
      table.Size = new System.Drawing.Size(372, 377);
      table.TabIndex = 0;
      table.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.update.UpdateVersionInfo>.SelectionChangedHandler(table_SelectionChanged);
      // 
      // label2
      // 
      label2.AutoSize = true;
      label2.Location = new System.Drawing.Point(440, 139);
      label2.Name = "label2";
      label2.Size = new System.Drawing.Size(25, 13);
      label2.TabIndex = 29;
      label2.Text = "OS:";
      label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
      // 
      // comboBoxOS
      // 
      comboBoxOS.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      comboBoxOS.FormattingEnabled = true;
      comboBoxOS.Location = new System.Drawing.Point(471, 136);
      comboBoxOS.Name = "comboBoxOS";
      comboBoxOS.Size = new System.Drawing.Size(131, 21);
      comboBoxOS.TabIndex = 30;
      // 
      // ReleaseManageForm
      // 
      AllowDrop = true;
      AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      ClientSize = new System.Drawing.Size(834, 437);
      Controls.Add(comboBoxOS);
      Controls.Add(label2);
      Controls.Add(buttonTest);
      Controls.Add(buttonClose);
      Controls.Add(textBoxOnlyOlder);
      Controls.Add(textBoxSetupPath);
      Controls.Add(textBoxVersion);
      Controls.Add(textBoxPassword);
      Controls.Add(comboBoxReleaseType);
      Controls.Add(buttonSelectFile);
      Controls.Add(label6);
      Controls.Add(checkBoxOnlyOlder);
      Controls.Add(buttonUpdate);
      Controls.Add(buttonDelete);
      Controls.Add(labelPassword);
      Controls.Add(buttonConnect);
      Controls.Add(table);
      Controls.Add(label3);
      Controls.Add(label1);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      Name = "ReleaseManageForm";
      StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      Text = "Updates";
      Closed += new System.EventHandler(this.ReleaseManageForm_Closed);
      DragDrop += new System.Windows.Forms.DragEventHandler(this.ReleaseManageForm_DragDrop);
      DragEnter += new System.Windows.Forms.DragEventHandler(this.ReleaseManageForm_DragEnter);
      ResumeLayout(false);
      PerformLayout();
    }
    #endregion

    private void checkBoxOnlyOlder_CheckedChanged(object sender, EventArgs e)
    {
      // The threshold box can only be edited while the box is checked.
      if (checkBoxOnlyOlder.Checked)
      {
        textBoxOnlyOlder.Enabled = true;
      }
      else
      {
        textBoxOnlyOlder.Enabled = false;
        // Clearing the text means an unchecked box always sends an empty condition.
        textBoxOnlyOlder.Text = string.Empty;
      }
    }

    private void buttonSelectFile_Click(object sender, EventArgs e)
    {
      // Cancelling the dialog leaves any earlier path in the box.
      if (openFileDialog.ShowDialog(this) == DialogResult.OK)
      {
        textBoxSetupPath.Text = openFileDialog.FileName;
      }
    }

    private void buttonConnect_Click(object sender, EventArgs e)
    {
      LoadVersionList();
    }

    /// <summary>
    /// Checks the input, builds an UpdateVersionInfo from the edit fields, reads the optional setup
    /// file, sends both in one ReleaseUpdate call, and reloads the list only on success. For
    /// example, if the table holds 1.2 for Windows, typing 1.2 with a Linux variant selected still
    /// counts as existing, so an empty setup path is accepted.
    /// </summary>
    private void buttonUpdate_Click(object sender, EventArgs ea)
    {
      // Trimming lets " 1.2 " match a listed "1.2" and keeps stray spaces out of the request.
      string version = textBoxVersion.Text.Trim();
      if (StringUtil.IsEmpty(version))
      {
        textBoxVersion.Focus();
        return;
      }

      // new version
      bool isNew = true;
      // Only the version text is compared, not the OS. A version listed under any OS counts as
      // existing.
      foreach (UpdateVersionInfo inf in table.Items)
      {
        if (inf.Version == version)
        {
          isNew = false;
        }
      }
      // A new version needs a setup file. An existing one may be sent with metadata only, and then
      // setup stays null.
      if (isNew && StringUtil.IsEmpty(textBoxSetupPath.Text))
      {
        textBoxSetupPath.Focus();
        return;
      }

      // create info
      UpdateVersionInfo info = new UpdateVersionInfo();
      info.Version = version;
      // The form has no fields for the URL or the size, so these fixed values are always sent.
      info.UpdateURL = string.Empty;
      // The cast relies on the DropDownList style and on the default set in the constructor, which
      // keep a ReleaseTypeComboItem selected.
      info.ReleaseType = ((ReleaseTypeComboItem)comboBoxReleaseType.SelectedItem).Num;
      info.SetupSize = 0;
      // This is empty when the checkbox is off, because unchecking clears the text box.
      info.UpdateOnlyIfOlder = textBoxOnlyOlder.Text.Trim();
      info.Variant = GetSelectedVariant();

      // read setup file
      WinUtil.SetBusy(this, true);
      try
      {
        byte[] setup = null;
        string path = textBoxSetupPath.Text;
        if (StringUtil.IsNotEmpty(path))
        {
          // The whole file is read into memory before the server is contacted. A read failure goes
          // to the catch block, shows the error and sends nothing.
          setup = FileUtil.GetFileAsByteArray(path);
        }

        // Each call opens its own admin client, and using disposes it even when the call throws.
        using (RpcClient proxy = new RpcClient(RpcClient.ServerType.Admin))
        {
          proxy.ReleaseUpdate(textBoxPassword.Text, info, setup);
        }
        // Busy is cleared on both paths before the error box or the reload, so the form is never
        // left busy.
        WinUtil.SetBusy(this, false);
      }
      catch (Exception e)
      {
        WinUtil.SetBusy(this, false);
        Error(e);
        return;
      }
      // Reached only on success; the catch returns before this.
      LoadVersionList();
    }

    private ProgramVariant GetSelectedVariant()
    {
      return ((OSWrapper)comboBoxOS.SelectedItem).Variant;
    }

    /// <summary>
    /// Fetches the releases with the current password and replaces the table contents, then scrolls
    /// to the top and clears the selection so that no stale row remains selected. If anything
    /// fails, the old rows and the Update button state stay as they were, and only the error is
    /// shown.
    /// </summary>
    private void LoadVersionList()
    {
      try
      {
        List<UpdateVersionInfo> items;
        using (RpcClient proxy = new RpcClient(RpcClient.ServerType.Admin))
        {
          items = proxy.ReleaseList(textBoxPassword.Text);
        }
        table.Items = items;
        table.ScrollTo(0);
        table.SetNoSelection();
        table.Refresh();
        // Update stays disabled until a list has been loaded at least once with the current
        // password.
        buttonUpdate.Enabled = true;
      }
      catch (Exception e)
      {
        Error(e);
      }
    }

    private void Error(Exception e)
    {
      // Only the exception message is shown; the stack and the inner exceptions are dropped.
      MessageBox.Show(this, e.Message, "Error");
    }

    /// <summary>
    /// Close and the title bar close both end here.
    /// </summary>
    private void ReleaseManageForm_Closed(object sender, EventArgs e)
    {
      // Releases the form's resources as soon as the window is closed.
      Dispose();
    }

    private void textBoxPassword_TextChanged(object sender, EventArgs e)
    {
      // Connect needs a non-empty password. The value is saved on every keystroke, whether or not
      // the server accepts it.
      buttonConnect.Enabled = StringUtil.IsNotEmpty(textBoxPassword.Text);

      // save
      ReleaseManageForm.savedPassword = textBoxPassword.Text;
    }

    private void table_SelectionChanged(List<UpdateVersionInfo> selectedItems)
    {
      // Delete works on a single release only, so it is enabled for exactly one selected row.
      buttonDelete.Enabled = selectedItems.Count == 1;
      // With zero or several rows selected, the edit fields keep their current values.
      if (selectedItems.Count == 1)
      {
        // select version and type in GUI
        UpdateVersionInfo inf = selectedItems[0];
        // Copies the selected release into the edit fields so that Update changes that release.
        textBoxVersion.Text = inf.Version;
        comboBoxReleaseType.SelectedItem = ReleaseTypeComboItem.FromReleaseType(inf.ReleaseType);
        // Setting Checked raises CheckedChanged, which enables the threshold box or clears it
        // before its text is written on the next line.
        checkBoxOnlyOlder.Checked = StringUtil.IsNotEmpty(inf.UpdateOnlyIfOlder);
        textBoxOnlyOlder.Text = !StringUtil.IsEmpty(inf.UpdateOnlyIfOlder) ? inf.UpdateOnlyIfOlder : string.Empty;
        // If the variant is not in the list, the previous OS selection stays.
        foreach (OSWrapper item in comboBoxOS.Items)
        {
          if (item.Variant == inf.Variant)
          {
            comboBoxOS.SelectedItem = item;
            break;
          }
        }

        // Cleared so that editing an existing release does not upload a file chosen earlier.
        textBoxSetupPath.Text = string.Empty;
      }
    }

    /// <summary>
    /// Sends one ReleaseDelete for the version and variant in the fields and reloads the list only
    /// if the call succeeds. On an error the Delete button stays enabled, so the user can retry.
    /// </summary>
    private void buttonDelete_Click(object sender, EventArgs ea)
    {
      try
      {
        // Delete uses the version text box and the OS box, not the selected row. Editing either
        // field after selecting changes which release is deleted.
        string version = textBoxVersion.Text.Trim();
        if (version == string.Empty)
        {
          textBoxVersion.Focus();
          return;
        }
        // Both key values are read before the client is created, so an empty version never opens a
        // connection.
        ProgramVariant variant = GetSelectedVariant();

        // delete
        using (RpcClient proxy = new RpcClient(RpcClient.ServerType.Admin))
        {
          proxy.ReleaseDelete(textBoxPassword.Text, version, variant);
        }
        // Disabled until another single row is selected.
        buttonDelete.Enabled = false;
      }
      catch (Exception e)
      {
        Error(e);
        return;
      }
      LoadVersionList();
    }

    private void ReleaseManageForm_DragEnter(object sender, DragEventArgs e)
    {
      // Any drag is accepted here. Data that is not a file list is ignored on drop.
      e.Effect = DragDropEffects.All;
    }

    private void ReleaseManageForm_DragDrop(object sender, DragEventArgs e)
    {
      // Only file lists are handled; GetData returns the dropped paths as a string array.
      if (e.Data.GetDataPresent(DataFormats.FileDrop))
      {
        // The first dropped path that is an existing file wins. Directories fail File.Exists and
        // are skipped.
        foreach (var file in (string [])e.Data.GetData(DataFormats.FileDrop))
        {
          // Each path has its own try block, so an error on one path is logged and the next path
          // is still tried.
          try
          {
            if (System.IO.File.Exists(file))
            {
              textBoxSetupPath.Text = file;
              break;
            }
          }
          catch (Exception ex)
          {
            AppLog.Log(ex);
          }
        }
      }
    }

    private void buttonClose_Click(object sender, EventArgs e)
    {
      // Closing raises Closed, which disposes the form.
      Close();
    }

    private void buttonTest_Click(object sender, EventArgs e)
    {
      // Runs the normal update check in automatic mode, as the client would, to test the published
      // releases.
      UpdateCheck.Instance.Run(UpdateCheckMode.Silent);
    }

    /// <summary>
    /// ComboBox entry for OS types.
    /// </summary>
    private class OSWrapper
    {
      /// <summary>
      /// The variant is fixed at construction, and the combo box displays the text that ToString
      /// returns.
      /// </summary>
      private ProgramVariant variant;
      private string name;

      /// <summary>
      /// The OS type.
      /// </summary>
      public ProgramVariant Variant
      {
        get { return variant; }
      }

      public OSWrapper(ProgramVariant variant)
      {
        this.variant = variant;
        // The description is computed once and used as the combo box text.
        name = PlatformSpecific.GetProgramVariantDescription(variant);
      }

      public override string ToString()
      {
        return name;
      }
    }
  }
}
