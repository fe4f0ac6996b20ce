/*
 * Provides a dialog for managing release entries on the update server over RPC: listing them,
 * publishing or re-publishing a version with an optional setup file, and deleting a version for
 * one variant. Typing a password enables List. A successful list fills the table and enables
 * Publish. Selecting exactly one row copies its fields into the editor on the right and enables
 * Delete. Publish and Delete each open a new RpcClient, send the password with the request, and
 * then call ListReleases again so the table reflects the server.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.nntp.update
{
 public class ReleaseManageForm : Form
 {
  /// <summary>
  /// Static, so it is shared by every instance in the process. It is written on each password
  /// keystroke and restored by the constructor, so reopening the dialog keeps the password.
  /// </summary>
  private static string lastPassword=null;
  private TextBox tbPassword;
  private Label labPassword;
  private Label labVersion;
  private TextBox tbVersion;
  private Button BUT_Delete;
  private Button BUT_Publish;
  private TextBox tbOnlyIfOlder;
  private CheckBox cbOnlyIfOlder;
  private TextBox tbFile;
  private Label labFile;
  private Button BUT_Select;
  private controls.TableUpdateVersionInfo table1;
  private OpenFileDialog openFileDialog1;
  private Button BUT_List;
  private ComboBox cmbType;
  private Label labType;
  private Button BUT_Close;
  private Button BUT_CheckUpdate;
  private Button BUT_ShowStatistics;
  private Label labelVariant;
  private ComboBox cmbVariant;
  private System.ComponentModel.Container components=null;
  public ReleaseManageForm()
  {
   InitializeComponent();
   cmbType.Items.Add(ReleaseType.Untested);
   cmbType.Items.Add(ReleaseType.Beta);
   cmbType.Items.Add(ReleaseType.Stable);
   cmbType.SelectedItem=ReleaseType.Untested;
   // variant
   cmbVariant.Items.Add(new VariantItem(ProgramVariant.NotSet));
   cmbVariant.Items.Add(new VariantItem(ProgramVariant.OS_Windows));
   cmbVariant.Items.Add(new VariantItem(ProgramVariant.OS_Windows64));
   cmbVariant.Items.Add(new VariantItem(ProgramVariant.OS_Mac));
   cmbVariant.Items.Add(new VariantItem(ProgramVariant.OS_Linux));
   // Index 0 is NotSet, which makes it the default variant; GetSelectedVariant relies on an item
   // always being selected.
   cmbVariant.SelectedIndex=0;

   if(lastPassword!=null) {
    tbPassword.Text=lastPassword;
   }
   Icon=forms.ZalraDor.AppIcon;

   {
    // Each column pulls its cell content from an entry through the callbacks below.
    var c=table1.AddColumn(L.TableColRelease,
                           "",60);
    c.AddTextStyle(GetVersionStyle);
    c.CanSort=false;
    c.CanMove=false;
    c.CanResize=false;
   }
   {
    var c=table1.AddColumn(L.TableColReleaseVariant,
                           "",100);
    c.CanSort=false;
    c.CanMove=false;
    c.AddText(GetVariantText);
   }
   {
    var c=table1.AddColumn(L.TableColReleaseCreated,
                           "",80);
    c.CanSort=false;
    c.CanMove=false;
    c.AddText(GetCreatedText);
   }
   {
    var c=table1.AddColumn(L.TableColReleaseLastModified,
                           "",80);
    c.CanSort=false;
    c.CanMove=false;
    c.AddText(GetLastModifiedText);
   }
   WinUtil.InitColors(this);
  }
  /// <summary>
  /// Only the three known release types get a colour; any other value keeps the style's default
  /// colour.
  /// </summary>
  private XTextStyle GetVersionStyle(UpdateVersionInfo entry)
  {
   var st=new XTextStyle(entry.Version);
   if(entry.ReleaseType==ReleaseType.Untested) {
    st.Color=XColor.DarkGray;
   }else if(entry.ReleaseType==ReleaseType.Beta) {
    st.Color=XColor.Black;
   }else if(entry.ReleaseType==ReleaseType.Stable) {
    st.Color=XColor.DarkRed;
   }
   return st;
  }
  protected override void Dispose(bool disposing)
  {
   if(disposing&&components!=null) {
    components.Dispose();
   }
   base.Dispose(disposing);
  }
  private void InitializeComponent()
  {
   this.BUT_List=new Button();
   this.tbPassword=new TextBox();
   this.labPassword=new Label();
   this.tbVersion=new TextBox();
   this.labVersion=new Label();
   this.BUT_Delete=new Button();
   this.BUT_Publish=new Button();
   this.tbOnlyIfOlder=new TextBox();
   this.cbOnlyIfOlder=new CheckBox();
   this.tbFile=new TextBox();
   this.labFile=new Label();
   this.BUT_Select=new Button();
   this.openFileDialog1=new OpenFileDialog();
   this.cmbType=new ComboBox();
   this.labType=new Label();
   this.BUT_Close=new Button();
   this.BUT_CheckUpdate=new Button();
   this.BUT_ShowStatistics=new Button();
   this.table1=new controls.TableUpdateVersionInfo();
   this.labelVariant=new Label();
   this.cmbVariant=new ComboBox();
   SuspendLayout();
   // 
   // BUT_List
   // 
   this.BUT_List.Enabled=false;
   this.BUT_List.FlatStyle=FlatStyle.Flat;
   this.BUT_List.Location=new System.Drawing.Point(232,10);
   this.BUT_List.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(82978);
   this.BUT_List.Size=new System.Drawing.Size(64,23);
   this.BUT_List.TabIndex=1;
   this.BUT_List.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83008);
   this.BUT_List.Click+=new EventHandler(BUT_List_Click);
   // 
   // tbPassword
   // 
   this.tbPassword.Location=new System.Drawing.Point(76,12);
   this.tbPassword.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83026);
   this.tbPassword.PasswordChar='*';
   this.tbPassword.Size=new System.Drawing.Size(152,20);
   this.tbPassword.TabIndex=2;
   this.tbPassword.TextChanged+=new EventHandler(tbPassword_TextChanged);
   // 
   // labPassword
   // 
   this.labPassword.Location=new System.Drawing.Point(12,12);
   this.labPassword.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83060);
   this.labPassword.Size=new System.Drawing.Size(64,24);
   this.labPassword.TabIndex=3;
   this.labPassword.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83090);
   this.labPassword.TextAlign=ContentAlignment.MiddleLeft;
   // 
   // tbVersion
   // 
   this.tbVersion.Location=new System.Drawing.Point(414,75);
   this.tbVersion.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83112);
   this.tbVersion.Size=new System.Drawing.Size(56,20);
   this.tbVersion.TabIndex=4;
   // 
   // labVersion
   // 
   this.labVersion.Location=new System.Drawing.Point(356,75);
   this.labVersion.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83144);
   this.labVersion.Size=new System.Drawing.Size(52,23);
   this.labVersion.TabIndex=5;
   this.labVersion.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83160);
   this.labVersion.TextAlign=ContentAlignment.MiddleRight;
   // 
   // BUT_Delete
   // 
   this.BUT_Delete.Enabled=false;
   this.BUT_Delete.FlatStyle=FlatStyle.Flat;
   this.BUT_Delete.Location=new System.Drawing.Point(481,269);
   this.BUT_Delete.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83180);
   this.BUT_Delete.Size=new System.Drawing.Size(64,23);
   this.BUT_Delete.TabIndex=10;
   this.BUT_Delete.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83208);
   this.BUT_Delete.Click+=new EventHandler(BUT_Delete_Click);
   // 
   // BUT_Publish
   // 
   this.BUT_Publish.Enabled=false;
   this.BUT_Publish.FlatStyle=FlatStyle.Flat;
   this.BUT_Publish.Location=new System.Drawing.Point(413,269);
   this.BUT_Publish.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83224);
   this.BUT_Publish.Size=new System.Drawing.Size(64,23);
   this.BUT_Publish.TabIndex=11;
   this.BUT_Publish.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83252);
   this.BUT_Publish.Click+=new EventHandler(BUT_Publish_Click);
   // 
   // tbOnlyIfOlder
   // 
   this.tbOnlyIfOlder.Enabled=false;
   this.tbOnlyIfOlder.Location=new System.Drawing.Point(593,214);
   this.tbOnlyIfOlder.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83268);
   this.tbOnlyIfOlder.Size=new System.Drawing.Size(56,20);
   this.tbOnlyIfOlder.TabIndex=15;
   // 
   // cbOnlyIfOlder
   // 
   this.cbOnlyIfOlder.FlatStyle=FlatStyle.Flat;
   this.cbOnlyIfOlder.Location=new System.Drawing.Point(414,214);
   this.cbOnlyIfOlder.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83304);
   this.cbOnlyIfOlder.Size=new System.Drawing.Size(184,24);
   this.cbOnlyIfOlder.TabIndex=17;
   this.cbOnlyIfOlder.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83342);
   this.cbOnlyIfOlder.CheckedChanged+=new EventHandler(cbOnlyIfOlder_CheckedChanged);
   // 
   // tbFile
   // 
   this.tbFile.Location=new System.Drawing.Point(413,185);
   this.tbFile.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83414);
   this.tbFile.Size=new System.Drawing.Size(269,20);
   this.tbFile.TabIndex=19;
   // 
   // labFile
   // 
   this.labFile.Location=new System.Drawing.Point(344,185);
   this.labFile.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83450);
   this.labFile.Size=new System.Drawing.Size(64,23);
   this.labFile.TabIndex=20;
   this.labFile.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83466);
   this.labFile.TextAlign=ContentAlignment.MiddleRight;
   // 
   // BUT_Select
   // 
   this.BUT_Select.FlatStyle=FlatStyle.Flat;
   this.BUT_Select.Location=new System.Drawing.Point(688,185);
   this.BUT_Select.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83492);
   this.BUT_Select.Size=new System.Drawing.Size(56,23);
   this.BUT_Select.TabIndex=21;
   this.BUT_Select.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83528);
   this.BUT_Select.Click+=new EventHandler(BUT_Select_Click);
   // 
   // cmbType
   // 
   this.cmbType.DropDownStyle=ComboBoxStyle.DropDownList;
   this.cmbType.Location=new System.Drawing.Point(414,105);
   this.cmbType.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83544);
   this.cmbType.Size=new System.Drawing.Size(76,21);
   this.cmbType.TabIndex=24;
   // 
   // labType
   // 
   this.labType.Location=new System.Drawing.Point(356,105);
   this.labType.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83586);
   this.labType.Size=new System.Drawing.Size(52,23);
   this.labType.TabIndex=25;
   this.labType.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83602);
   this.labType.TextAlign=ContentAlignment.MiddleRight;
   // 
   // BUT_Close
   // 
   this.BUT_Close.Anchor=((AnchorStyles)((AnchorStyles.Bottom|AnchorStyles.Right)));
   this.BUT_Close.DialogResult=DialogResult.Cancel;
   this.BUT_Close.FlatStyle=FlatStyle.Flat;
   this.BUT_Close.Location=new System.Drawing.Point(698,397);
   this.BUT_Close.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83622);
   this.BUT_Close.Size=new System.Drawing.Size(64,23);
   this.BUT_Close.TabIndex=26;
   this.BUT_Close.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83648);
   this.BUT_Close.Click+=new EventHandler(BUT_Close_Click);
   // 
   // BUT_CheckUpdate
   // 
   this.BUT_CheckUpdate.Anchor=((AnchorStyles)((AnchorStyles.Bottom|AnchorStyles.Right)));
   this.BUT_CheckUpdate.FlatStyle=FlatStyle.Flat;
   this.BUT_CheckUpdate.Location=new System.Drawing.Point(611,397);
   this.BUT_CheckUpdate.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83662);
   this.BUT_CheckUpdate.Size=new System.Drawing.Size(64,23);
   this.BUT_CheckUpdate.TabIndex=27;
   this.BUT_CheckUpdate.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83686);
   this.BUT_CheckUpdate.Click+=new EventHandler(BUT_CheckUpdate_Click);
   // 
   // BUT_ShowStatistics
   // 
   this.BUT_ShowStatistics.Anchor=((AnchorStyles)((AnchorStyles.Bottom|AnchorStyles.Right)));
   this.BUT_ShowStatistics.FlatStyle=FlatStyle.Flat;
   this.BUT_ShowStatistics.Location=new System.Drawing.Point(531,397);
   this.BUT_ShowStatistics.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83698);
   this.BUT_ShowStatistics.Size=new System.Drawing.Size(75,23);
   this.BUT_ShowStatistics.TabIndex=28;
   this.BUT_ShowStatistics.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83734);
   this.BUT_ShowStatistics.Click+=new EventHandler(BUT_ShowStatistics_Click);
   // 
   // table1
   // 
   this.table1.Anchor=((AnchorStyles)(((AnchorStyles.Top|AnchorStyles.Bottom)
   |AnchorStyles.Left)));
   this.table1.BackColor=SystemColors.Control;
   this.table1.CanChangeSelection=true;
   this.table1.Font=new Font(OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83758),8.25F);
   this.table1.HeaderHeight=18;
   this.table1.ItemHeight=16;
   this.table1.Location=new System.Drawing.Point(12,48);
   this.table1.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83802);
   this.table1.ScrollBarAlwaysVisible=false;
   this.table1.SelectionMode=SelectionMode.One;
   this.table1.Size=new System.Drawing.Size(326,377);
   this.table1.TabIndex=0;
   this.table1.SelectionChanged+=new controls.Table<UpdateVersionInfo>.SelectionChangedHandler(table1_SelectionChanged);
   // 
   // labelVariant
   // 
   this.labelVariant.AutoSize=true;
   this.labelVariant.Location=new System.Drawing.Point(383,139);
   this.labelVariant.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83816);
   this.labelVariant.Size=new System.Drawing.Size(25,13);
   this.labelVariant.TabIndex=29;
   this.labelVariant.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83832);
   this.labelVariant.TextAlign=ContentAlignment.MiddleRight;
   // 
   // cmbVariant
   // 
   this.cmbVariant.DropDownStyle=ComboBoxStyle.DropDownList;
   this.cmbVariant.FormattingEnabled=true;
   this.cmbVariant.Location=new System.Drawing.Point(414,136);
   this.cmbVariant.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83842);
   this.cmbVariant.Size=new System.Drawing.Size(115,21);
   this.cmbVariant.TabIndex=30;
   // 
   // ReleaseManageForm
   // 
   this.AllowDrop=true;
   this.AutoScaleBaseSize=new System.Drawing.Size(5,13);
   this.ClientSize=new System.Drawing.Size(773,437);
   this.Controls.Add(this.cmbVariant);
   this.Controls.Add(this.labelVariant);
   this.Controls.Add(this.BUT_ShowStatistics);
   this.Controls.Add(this.BUT_CheckUpdate);
   this.Controls.Add(this.BUT_Close);
   this.Controls.Add(this.tbOnlyIfOlder);
   this.Controls.Add(this.tbFile);
   this.Controls.Add(this.tbVersion);
   this.Controls.Add(this.tbPassword);
   this.Controls.Add(this.cmbType);
   this.Controls.Add(this.BUT_Select);
   this.Controls.Add(this.labFile);
   this.Controls.Add(this.cbOnlyIfOlder);
   this.Controls.Add(this.BUT_Publish);
   this.Controls.Add(this.BUT_Delete);
   this.Controls.Add(this.labPassword);
   this.Controls.Add(this.BUT_List);
   this.Controls.Add(this.table1);
   this.Controls.Add(this.labType);
   this.Controls.Add(this.labVersion);
   this.FormBorderStyle=FormBorderStyle.FixedSingle;
   this.MaximizeBox=false;
   this.Name=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83866);
   this.StartPosition=FormStartPosition.CenterScreen;
   this.Text=OiEotqmwC3ERfK8R5yV.o2KG2cmYu3u14DduILv.kTlmLjfeC(83904);
   this.Closed+=new EventHandler(ReleaseManageForm_Closed);
   this.DragDrop+=new DragEventHandler(ReleaseManageForm_DragDrop);
   this.DragEnter+=new DragEventHandler(ReleaseManageForm_DragEnter);
   ResumeLayout(false);
   PerformLayout();

  }
  /// <summary>
  /// Clearing the text on uncheck matters because Publish always sends the trimmed text of
  /// tbOnlyIfOlder, so an unchecked box sends an empty value.
  /// </summary>
  private void cbOnlyIfOlder_CheckedChanged(object a,EventArgs b)
  {
   if(cbOnlyIfOlder.Checked) {
    tbOnlyIfOlder.Enabled=true;
   }else{
    tbOnlyIfOlder.Enabled=false;
    tbOnlyIfOlder.Text="";
   }
  }
  private void BUT_Select_Click(object a,EventArgs b)
  {
   if(openFileDialog1.ShowDialog()==DialogResult.OK) {
    AppLog.Log("");
    AppLog.Log("Selected file: "+openFileDialog1.FileName);
    tbFile.Text=openFileDialog1.FileName;
   }
  }
  private void BUT_List_Click(object a,EventArgs b)
  {
   ListReleases();
  }
  /// <summary>
  /// A file is required only when the version is not already in the listed table. Example: with
  /// "1.2" listed and no file, "1.2" goes ahead with data null, while "1.3" with no file just
  /// focuses tbFile. UpdateURL is sent as empty and SetupSize as 0.
  /// </summary>
  private void BUT_Publish_Click(object a,EventArgs b)
  {
   var version=tbVersion.Text.Trim();
   if(StringUtil.IsEmpty(version)) {
    tbVersion.Focus();
    return;
   }
   var ok=true;
   foreach(UpdateVersionInfo info in table1.Items) {
    if(info.Version==version) {
     ok=false;
    }
   }
   if(ok&&StringUtil.IsEmpty(tbFile.Text)) {
    tbFile.Focus();
    return;
   }
   var info2=new UpdateVersionInfo();
   info2.Version=version;
   info2.UpdateURL="";
   info2.ReleaseType=(ReleaseType)cmbType.SelectedItem;
   info2.SetupSize=0;
   info2.UpdateOnlyIfOlder=tbOnlyIfOlder.Text.Trim();
   info2.Variant=GetSelectedVariant();
   // Busy is cleared on both the success and error paths. The table is refreshed only on success.
   WinUtil.SetBusy(this,true);
   try {
    byte[] data=null;
    var fname=tbFile.Text;
    if(StringUtil.IsNotEmpty(fname)) {
     data=FileUtil.GetFileAsByteArray(fname);
    }
    using(var client=new server.RpcClient(server.RpcClient.ServerType.NServer)) {
     client.ReleaseUpdate(tbPassword.Text,info2,data);
    }
    WinUtil.SetBusy(this,false);
   }catch(Exception ex){
    WinUtil.SetBusy(this,false);
    ShowError(ex);
    return;
   };
   ListReleases();
  }
  private ProgramVariant GetSelectedVariant()
  {
   var o=(VariantItem)cmbVariant.SelectedItem;
   return o.Variant;
  }
  /// <summary>
  /// Replaces all table items, scrolls to the top and clears the selection. Publish is enabled only
  /// after a successful list, so its duplicate-version check runs against loaded data. On error the
  /// table is left unchanged.
  /// </summary>
  private void ListReleases()
  {
   try {
    List< UpdateVersionInfo> res;
    using(var client=new server.RpcClient(server.RpcClient.ServerType.NServer)) {
     res=client.ReleaseList(tbPassword.Text);
    }
    table1.Items=res;
    table1.ScrollTo(0);
    table1.SetNoSelection();
    table1.Refresh();
    BUT_Publish.Enabled=true;
   }catch(Exception ex){
    ShowError(ex);
   }
  }
  private void ShowError(Exception a)
  {
   MessageBox.Show(this,a.Message,L.ErrorTitle);
  }
  private void ReleaseManageForm_Closed(object a,EventArgs b)
  {
   Dispose();
  }
  private void tbPassword_TextChanged(object a,EventArgs b)
  {
   // An empty password disables List but does not disable Publish or Delete once they are enabled.
   BUT_List.Enabled=StringUtil.IsNotEmpty(tbPassword.Text);
   lastPassword=tbPassword.Text;
  }
  /// <summary>
  /// Delete is enabled only for exactly one selected row. tbFile is cleared so that re-publishing a
  /// selected version sends no file unless one is chosen again.
  /// </summary>
  private void table1_SelectionChanged(System.Collections.Generic.List< UpdateVersionInfo> selectedItems)
  {
   BUT_Delete.Enabled=selectedItems.Count==1;
   if(selectedItems.Count==1) {
    var info=selectedItems[0];
    tbVersion.Text=info.Version;
    cmbType.SelectedItem=info.ReleaseType;
    // The checkbox is set before the text, because unchecking it through
    // cbOnlyIfOlder_CheckedChanged clears tbOnlyIfOlder.
    cbOnlyIfOlder.Checked=StringUtil.IsNotEmpty(info.UpdateOnlyIfOlder);
    tbOnlyIfOlder.Text=!StringUtil.IsEmpty(info.UpdateOnlyIfOlder)?info.UpdateOnlyIfOlder:"";
    // If no combo item matches the entry's variant, the previous variant selection stays.
    foreach(VariantItem o in cmbVariant.Items){
     if(o.Variant==info.Variant) {
      cmbVariant.SelectedItem=o;
      break;
     }
    };
    tbFile.Text="";
   }
  }
  /// <summary>
  /// The deletion key is taken from the editor fields, version text plus selected variant, not from
  /// the table row. Editing them after selecting a row changes what is deleted.
  /// </summary>
  private void BUT_Delete_Click(object a,EventArgs b)
  {
   try {
    var version=tbVersion.Text.Trim();
    if(version=="") {
     tbVersion.Focus();
     return;
    }
    var variant=GetSelectedVariant();
    using(var client=new server.RpcClient(server.RpcClient.ServerType.NServer)) {
     client.ReleaseDelete(tbPassword.Text,version,variant);
    }
    BUT_Delete.Enabled=false;
   }catch(Exception ex){
    ShowError(ex);
    return;
   };
   ListReleases();
  }
  private void ReleaseManageForm_DragEnter(object a,DragEventArgs b)
  {
   b.Effect=DragDropEffects.All;
  }
  /// <summary>
  /// Takes the first dropped path that exists as a file. Directories fail File.Exists and are
  /// skipped, and an exception on one path is logged before the next path is tried.
  /// </summary>
  private void ReleaseManageForm_DragDrop(object a,DragEventArgs b)
  {
   if(b.Data.GetDataPresent(DataFormats.FileDrop)) {
    var items=(string[])b.Data.GetData(DataFormats.FileDrop);
    foreach(string name in items) {
     try {
      if(System.IO.File.Exists(name)) {
       tbFile.Text=name;
       break;
      }
     }catch(Exception ex){AppLog.Log(ex);};
    }
   }
  }
  private void BUT_Close_Click(object a,EventArgs b)
  {
   Close();
  }
  private void BUT_CheckUpdate_Click(object a,EventArgs b)
  {
   UpdateCheck.Instance.Run(UpdateCheckMode.Manual);
  }
  private void BUT_ShowStatistics_Click(object a,EventArgs b)
  {
   var form=new UpdateStatisticsForm();
   form.Show();
  }
  private static string GetVariantText(UpdateVersionInfo a)
  {
   return PlatformSpecific.GetProgramVariantDescription(a.Variant);
  }
  private static string GetCreatedText(UpdateVersionInfo a)
  {
   return NntpUtil.FormatDate(a.Created);
  }
  /// <summary>
  /// Returns null when the two times are less than a minute apart. Example: created 10:00:00 and
  /// modified 10:00:40 gives 0.67 minutes, so null.
  /// </summary>
  private static string GetLastModifiedText(UpdateVersionInfo a)
  {
   if(Math.Abs((a.LastModified-a.Created).TotalMinutes)<1.0)
    return null;
   return NntpUtil.FormatDate(a.LastModified);
  }
  /// <summary>
  /// Wraps a variant so the combo box displays its description through ToString, while Variant is
  /// used to read the selection back and to match rows.
  /// </summary>
  private class VariantItem
  {
   private ProgramVariant variant;
   private string description;
   public VariantItem(ProgramVariant a)
   {
    variant=a;
    description=PlatformSpecific.GetProgramVariantDescription(a);
   }
   public ProgramVariant Variant
   {
    get { return variant; }
   }
   public override string ToString()
   {
    return description;
   }
  }
 }
}
