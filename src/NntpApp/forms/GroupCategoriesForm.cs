/*
 * Provides a dialog for editing the categories of subscribed newsgroups: creating, renaming and
 * deleting them, picking an icon and ticking which groups belong to each. Group lists and names
 * are edited in per-form maps keyed by category, and only CommitChanges, run by OK, writes them
 * back to the subscribed list. Cancel closes without that step, but icon choices are written
 * straight onto the category object and each category's filter choice is saved to AppConfig as
 * soon as it is made. Picking a category in the left table loads its staged groups into the
 * selected set, and the filter combo plus the search text decide which groups UpdateGroupList
 * shows on the right. A static Instance keeps a single form open, and the listenEvents flag mutes
 * the rename and selection handlers while the code sets those controls itself.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.controls;
using System.Drawing;

#endregion

namespace NntpApp.forms
{

public class GroupCategoriesForm : Form, ICategoryNaming
{

/// <summary>
/// Shared by every instance and used to translate captions and to name new categories.
/// </summary>
private static XResource resources = new XResource("Manage Categories");

/// <summary>
/// Column id and direction for the newsgroup table; tableSelect_Sort records them and
/// SortNewsgroups applies them each time UpdateGroupList rebuilds the rows.
/// </summary>
private string sort;
private bool sortDown = false;
/// <summary>
/// Category being edited, or null when none is selected; SelectCategory is the only method that
/// assigns it, and a null value leaves the edit controls disabled.
/// </summary>
private NewsgroupList.Category currentCategory = null;


/// <summary>
/// Checked group names for the current category, rebuilt from that category's staged list whenever
/// the category changes; ToggleNewsgroups updates this set and the staged list together so they
/// stay equal.
/// </summary>
Set<string> selected = new Set<string>();

/// <summary>
/// Staged group names per category. Its keys are the categories that survive: CommitChanges adds
/// any key missing from the subscribed list and removes any subscribed category that is not a key.
/// </summary>
Map<NewsgroupList.Category,List<string>> categoryToGroups = new Map<NewsgroupList.Category,List<string>>();
/// <summary>
/// Staged display names; GetCategoryName falls back to the category's own name when an entry yields
/// null.
/// </summary>
Map<NewsgroupList.Category,string> categoryToName = new Map<NewsgroupList.Category,string>();


/// <summary>
/// Two-way lookup between filter ids and filter objects, filled only by AddFilter; the ids are what
/// gets stored in AppConfig per category.
/// </summary>
Dictionary<string,NewsgroupFilter> idToFilter = new Dictionary<string,NewsgroupFilter>();
Dictionary<NewsgroupFilter,string> filterToID = new Dictionary<NewsgroupFilter,string>();

/// <summary>
/// Cleared while the code sets the name box or the category selection itself, so
/// textBoxName_TextChanged does not rename and tableCategories_SelectionChanged does not reselect;
/// every clearing site restores it in a finally block.
/// </summary>
bool listenEvents = true;


public GroupCategoriesForm(NewsgroupList.Category selectCategory, bool addNewCategory = false)
{

    Instance = this;

    InitializeComponent();

    this.Icon = WinUtil.MainWindow.GetIcon();


    // System categories cannot be edited here, so asking for one opens the form with nothing
    // selected.
    if(selectCategory is SystemCategory) {
        selectCategory = null;
    }

    List<NewsgroupList.Category> subscribedCats = new List<NewsgroupList.Category>(NewsgroupList.Subscribed.CategoriesFiltered);
    foreach(NewsgroupList.Category cat in subscribedCats) {

        tableCategories.Items.Add(new CategoryWrapper(this, cat));
        // Copies the group list so ticking groups does not touch the category until CommitChanges.
        categoryToGroups[cat] = new List<string>(cat.Newsgroups);

        categoryToName[cat] = cat.Name;

    }


    this.Text = resources["manage_newsgroups"];
    WinUtil.Translate(resources, new Control[] {
        buttonNew, buttonDelete, 
        labelName, labelFolderTypeIcon,
        labelFilter, labelSearch
    });
    WinUtil.Translate(resources, miDelete, "miDelete");
    WinUtil.Translate(resources, miNew, "miNew");
    buttonCancel.Text = resources.Cancel;
    buttonOK.Text = resources.OK;
    buttonDownloadList.Text = resources["downloadList"];
    buttonDownloadList.Image = Images.ScrollRefresh;

    XResource ctxRes = new XResource("Article Context Menu");
    miOpenNewsgroup.Text = ctxRes["miOpenNewsgroup"];
    miOpenNewsgroup.Image = Images.Newsgroup;
    miSelectAllNewsgroups.Text = ctxRes["miSelectAllNewsgroups"];
    miSelectAllNewsgroups.Image = Images.SelectAllNewsgroups;

    // InitFilters must run before SelectCategory below, because SelectCategory looks filters up in
    // idToFilter and sets the filter combo.
    InitTableNewsgroups();

    InitTableCategories();

    InitIcons();

    InitFilters();

    WinUtil.InitColors(this);


    if(selectCategory != null) {
        SelectCategory(selectCategory);
    }
    // Runs after the preselection, so the new category replaces it as the current one.
    if(addNewCategory) {
        NewCategory();
    }

}



private void InitTableNewsgroups()
{

    Table<Newsgroup>.Column col;

    col = tableSelect.AddColumn("select", string.Empty,20);
    col.ShowSortArrow = false;
    col.CanSort = false;
    // Clicking the checkbox column header switches between the assigned-groups view and a broader
    // filter, as ToggleFilter does.
    tableSelect.ClickHeader += new Table<Newsgroup>.ClickHeaderHandler(tableSelect_ClickHeader);
    col.MaxWidth = 30;
    col.AddImage(colSelected, 20);

    col = tableSelect.AddColumn("newsgroup", resources["newsgroup"], 440);
    col.AddImage(ColNewsgroupIcon, 20);
    col.AddTextStyle(colName);


    col = NntpUtilWindows.AddNewsgroupSizeColumn(
            tableSelect,
            ng => ng
            );
    col.CanMove = false;

    tableSelect.CaptureFocus = false;
    tableSelect.RedirectInputToTextbox = TextControlAdapter.New(searchTextControl);

    // Newsgroups start sorted by size in descending order.
    sort = "size";
    sortDown = true;
    tableCategories.SetSort(sort,sortDown);
}

void tableSelect_ClickHeader(string column)
{
    if(column == "select") {
        ToggleFilter();        
    }

}


/// <summary>
/// When the assigned-category filter is showing, switches to the filter that best matches the
/// category's groups, or to "all" when none matches; with any other filter it returns to index 0,
/// the assigned-category filter added first by InitFilters. Setting the combo raises
/// comboBoxFilter_SelectedIndexChanged, which saves the choice and rebuilds the list.
/// </summary>
void ToggleFilter()
{
    NewsgroupFilter filter = comboBoxFilter.SelectedItem as NewsgroupFilter;
    if(filter == null) {
        return;
    }

    if(filter is NewsgroupFilterAssignedCategory) {
        if(currentCategory == null) {
            return;
        }
        NewsgroupFilter bestMatch = GetBestMatchingFilterForCategory(currentCategory);
        if(bestMatch == null) {
            idToFilter.TryGetValue("all",out bestMatch);
        }
        if(bestMatch != null) {
            comboBoxFilter.SelectedItem = bestMatch;
        }
    }
    else {
        comboBoxFilter.SelectedIndex = 0;
    }

}

void InitTableCategories()
{
    Table<CategoryWrapper>.Column col;

    col = tableCategories.AddColumn("category",resources["labelCategories"],200);
    col.CanSort = false;
    col.CanMove = false;
    col.AddImage(CategoriesColIcon,16);
    col.AddText(CategoriesColCategoryName);

    tableCategories.CaptureFocus = false;
    tableCategories.RedirectInputToTextbox = TextControlAdapter.New(searchTextControl);
}


void InitIcons() {

    comboBoxIcon.Items.Add(new CategoryIconOther());
    comboBoxIcon.Items.Add(new CategoryIconGerman());
    comboBoxIcon.Items.Add(new CategoryIconEnglish());
    comboBoxIcon.Items.Add(new CategoryIconVideo());
    comboBoxIcon.Items.Add(new CategoryIconMusic());
    comboBoxIcon.Items.Add(new CategoryIconGames());
    comboBoxIcon.Items.Add(new CategoryIconSoftware());
    comboBoxIcon.Items.Add(new CategoryIconBooks());
    comboBoxIcon.Items.Add(new CategoryIconEroticImages());
    comboBoxIcon.Items.Add(new CategoryIconEroticVideos());
    comboBoxIcon.Items.Add(new CategoryIconFrench());
    comboBoxIcon.Items.Add(new CategoryIconItalian());
    comboBoxIcon.Items.Add(new CategoryIconSpanish());
    comboBoxIcon.Items.Add(new CategoryIconDutch());

    // The icon combo shows images only, so item text is blank.
    comboBoxIcon.GetIcon = item => Images.Get(((CategoryIcon)item).GetIcon());
    comboBoxIcon.GetText = text => string.Empty;
}

Image CategoriesColIcon(CategoryWrapper category)
{
    // The category being edited gets the highlighted variant of the folder icon.
    if(currentCategory != null && currentCategory == category.Category) {
        return Images.GetRequested(Images.Folder);
    }
    return Images.Folder;
}
string CategoriesColCategoryName(object obj)
{
    CategoryWrapper wrapper = (CategoryWrapper)obj;
    return GetCategoryName(wrapper.Category);
}


/// <summary>
/// Checked groups draw a ticked box and a dark blue name.
/// </summary>
Image colSelected(Newsgroup group)
{
    return IsSelected(group) ? Images.CheckboxOn : Images.CheckboxOff ;
}

Image ColNewsgroupIcon(Newsgroup group)
{
    return Images.Get(NntpUtil.GetNewsgroupIcon(group));
}


public XTextStyle colName(Newsgroup group)
{
    XTextStyle s = new XTextStyle(group.Name);
    if(IsSelected(group)) {
        s.Color = XColor.DarkBlue;
    }
    return s;
}

bool IsSelected(Newsgroup group)
{
    return selected.Contains(group.Name);
}



public static void ShowForm(NntpApp.nntp.NewsgroupList.Category selectCategory, bool addNewCategory = false)
{

    // A new form is built only when BringToFront reports false; an already open form keeps its
    // state and ignores both arguments.
    if(WinUtil.BringToFront(Instance) == false) {
        GroupCategoriesForm scf = new GroupCategoriesForm(selectCategory, addNewCategory);
        scf.Show();
    }

}



static GroupCategoriesForm Instance = null;

protected override void Dispose( bool disposing )
{
    if(disposing) {
        // Clearing Instance lets the next ShowForm build a fresh form.
        Instance = null;
        if(components != null) {
            components.Dispose();
        }
    }
    base.Dispose( disposing );
}


#region Vom Windows Form-Designer generierter Code

private System.Windows.Forms.Label labelName;
private System.Windows.Forms.Label labelFolderTypeIcon;
private System.Windows.Forms.TextBox textBoxName;
private PlaceholderButton buttonNew;
private PlaceholderButton buttonDelete;
private System.Windows.Forms.Panel panelFrame;
private PlaceholderButton buttonOK;
private PlaceholderButton buttonCancel;
private System.Windows.Forms.ContextMenu ctxMenu;
private System.Windows.Forms.MenuItem miDelete;
private System.Windows.Forms.MenuItem miNew;
private TableNewsgroup tableSelect;
private ComboBoxEx comboBoxFilter;
private ComboBoxEx comboBoxIcon;
private SearchTextControl searchTextControl;
private TableCategoryWrapper tableCategories;
private System.Windows.Forms.Label labelSearch;
private System.Windows.Forms.Label labelFilter;
private PlaceholderButton buttonDownloadList;
private System.Windows.Forms.ContextMenuStrip ctxMenuNewsgroups;
private System.Windows.Forms.ToolStripMenuItem miOpenNewsgroup;
private System.Windows.Forms.ToolStripMenuItem miSelectAllNewsgroups;
private System.ComponentModel.IContainer components;


/// <summary>
/// Name box, filter combo, search box, group table and Delete button start disabled; SelectCategory
/// enables them once a category is chosen.
/// </summary>
private void InitializeComponent()
{
    this.components = new System.ComponentModel.Container();
    this.labelName = new System.Windows.Forms.Label();
    this.labelFolderTypeIcon = new System.Windows.Forms.Label();
    this.textBoxName = new System.Windows.Forms.TextBox();
    this.buttonNew = new PlaceholderButton();
    this.buttonDelete = new PlaceholderButton();
    this.panelFrame = new System.Windows.Forms.Panel();
    this.comboBoxFilter = new ComboBoxEx();
    this.comboBoxIcon = new ComboBoxEx();
    this.tableSelect = new TableNewsgroup();
    this.ctxMenuNewsgroups = new System.Windows.Forms.ContextMenuStrip(this.components);
    this.miOpenNewsgroup = new System.Windows.Forms.ToolStripMenuItem();
    this.miSelectAllNewsgroups = new System.Windows.Forms.ToolStripMenuItem();
    this.searchTextControl = new SearchTextControl();
    this.labelFilter = new System.Windows.Forms.Label();
    this.labelSearch = new System.Windows.Forms.Label();
    this.buttonOK = new PlaceholderButton();
    this.buttonCancel = new PlaceholderButton();
    this.ctxMenu = new System.Windows.Forms.ContextMenu();
    this.miNew = new System.Windows.Forms.MenuItem();
    this.miDelete = new System.Windows.Forms.MenuItem();
    this.tableCategories = new TableCategoryWrapper();
    this.buttonDownloadList = new PlaceholderButton();
    this.panelFrame.SuspendLayout();
    this.ctxMenuNewsgroups.SuspendLayout();
    this.SuspendLayout();
    // 
    // labelName
    // 
    this.labelName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.labelName.Location = new System.Drawing.Point(12, 8);
    this.labelName.Name = "labelName";
    this.labelName.TabIndex = 1;
    this.labelName.Text = "Name:";
    this.labelName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
    this.labelName.Click += new System.EventHandler(this.labelName_Click);
    //
    // labelFolderTypeIcon
    //
    this.labelFolderTypeIcon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.labelFolderTypeIcon.Location = new System.Drawing.Point(438, 8);
    this.labelFolderTypeIcon.Name = "labelFolderTypeIcon";
    this.labelFolderTypeIcon.TabIndex = 1;
    this.labelFolderTypeIcon.Text = "Folder Type Icon:";
    this.labelFolderTypeIcon.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
    this.labelFolderTypeIcon.Click += new System.EventHandler(this.labelName_Click);
    // 
    // textBoxName
    // 
    this.textBoxName.Enabled = false;
    this.textBoxName.Location = new System.Drawing.Point(64, 8);
    this.textBoxName.Name = "textBoxName";
    this.textBoxName.Size = new System.Drawing.Size(168, 20);
    this.textBoxName.TabIndex = 2;
    this.textBoxName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
    // 
    // buttonNew
    // 
    this.buttonNew.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
    this.buttonNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.buttonNew.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.buttonNew.Location = new System.Drawing.Point(8, 496);
    this.buttonNew.Name = "buttonNew";
    this.buttonNew.Size = new System.Drawing.Size(96, 23);
    this.buttonNew.TabIndex = 5;
    this.buttonNew.Text = "Neue Kategorie";
    this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
    // 
    // buttonDelete
    // 
    this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
    this.buttonDelete.Enabled = false;
    this.buttonDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.buttonDelete.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.buttonDelete.Location = new System.Drawing.Point(112, 496);
    this.buttonDelete.Name = "buttonDelete";
    this.buttonDelete.Size = new System.Drawing.Size(64, 23);
    this.buttonDelete.TabIndex = 6;
    this.buttonDelete.Text = "Löschen";
    this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
    // 
    // panelFrame
    // 
    this.panelFrame.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
    this.panelFrame.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
    this.panelFrame.Controls.Add(this.comboBoxFilter);
    this.panelFrame.Controls.Add(this.comboBoxIcon);
    this.panelFrame.Controls.Add(this.tableSelect);
    this.panelFrame.Controls.Add(this.textBoxName);
    this.panelFrame.Controls.Add(this.labelName);
    this.panelFrame.Controls.Add(this.labelFolderTypeIcon);
    this.panelFrame.Controls.Add(this.searchTextControl);
    this.panelFrame.Controls.Add(this.labelFilter);
    this.panelFrame.Controls.Add(this.labelSearch);
    this.panelFrame.Controls.Add(this.buttonDownloadList);
    this.panelFrame.Location = new System.Drawing.Point(204, 8);
    this.panelFrame.Name = "panelFrame";
    this.panelFrame.Size = new System.Drawing.Size(574, 484);
    this.panelFrame.TabIndex = 8;
    // 
    // comboBoxFilter
    // 
    this.comboBoxFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.comboBoxFilter.Enabled = false;
    this.comboBoxFilter.Location = new System.Drawing.Point(56, 50);
    this.comboBoxFilter.MaxDropDownItems = 20;
    this.comboBoxFilter.Name = "comboBoxFilter";
    this.comboBoxFilter.Size = new System.Drawing.Size(214, 21);
    this.comboBoxFilter.TabIndex = 6;
    this.comboBoxFilter.SelectedIndexChanged += new System.EventHandler(this.comboBoxFilter_SelectedIndexChanged);
    //
    // comboBoxIcon
    //
    this.comboBoxIcon.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
    this.comboBoxIcon.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
    this.comboBoxIcon.Enabled = true;
    this.comboBoxIcon.Location = new System.Drawing.Point(512, 8);
    this.comboBoxIcon.MaxDropDownItems = 20;
    this.comboBoxIcon.ItemHeight = 24;
    this.comboBoxIcon.Name = "comboBoxIcon";
    this.comboBoxIcon.Size = new System.Drawing.Size(47, 21);
    this.comboBoxIcon.SelectedIndexChanged += new System.EventHandler(this.comboBoxIcon_SelectedIndexChanged);
    // 
    // tableSelect
    // 
    this.tableSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
    this.tableSelect.BackColor = System.Drawing.SystemColors.Control;
    this.tableSelect.CanChangeSelection = true;
    this.tableSelect.ContextMenuStrip = this.ctxMenuNewsgroups;
    this.tableSelect.Enabled = false;
    this.tableSelect.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
    this.tableSelect.HeaderHeight = 18;
    this.tableSelect.ItemHeight = 16;
    this.tableSelect.Location = new System.Drawing.Point(12, 81);
    this.tableSelect.Name = "tableSelect";
    this.tableSelect.ScrollBarAlwaysVisible = false;
    this.tableSelect.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
    this.tableSelect.Size = new System.Drawing.Size(550, 391);
    this.tableSelect.TabIndex = 5;
    this.tableSelect.Sort += new Table<Newsgroup>.SortEventHandler(this.tableSelect_Sort);
    this.tableSelect.ClickItem += new Table<Newsgroup>.ClickItemHandler(this.tableSelect_ClickItem);
    this.tableSelect.DoubleClickItem += new Table<Newsgroup>.ClickItemHandler(this.tableSelect_DoubleClickItem);
    //
    // ctxMenuNewsgroups
    //
    this.ctxMenuNewsgroups.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miOpenNewsgroup,
            this.miSelectAllNewsgroups});
    this.ctxMenuNewsgroups.Name = "ctxMenuNewsgroups";
    this.ctxMenuNewsgroups.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
    this.ctxMenuNewsgroups.Size = new System.Drawing.Size(169, 26);
    this.ctxMenuNewsgroups.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenuNewsgroups_Opening);
    // 
    // miOpenNewsgroup
    // 
    this.miOpenNewsgroup.Name = "miOpenNewsgroup";
    this.miOpenNewsgroup.Size = new System.Drawing.Size(168, 22);
    this.miOpenNewsgroup.Text = "Open Newsgroup";
    this.miOpenNewsgroup.Click += new System.EventHandler(this.miOpenNewsgroup_Click);
    // 
    // miSelectAllNewsgroups
    // 
    this.miSelectAllNewsgroups.Name = "miSelectAllNewsgroups";
    this.miSelectAllNewsgroups.Size = new System.Drawing.Size(168, 22);
    this.miSelectAllNewsgroups.Text = "Select all newsgroups";
    this.miSelectAllNewsgroups.Click += new System.EventHandler(this.miSelectAllNewsgroups_Click);
    //
    // searchTextControl
    //
    this.searchTextControl.BackColor = Color.FromArgb(240, 240, 240); ;
    this.searchTextControl.Enabled = false;
    this.searchTextControl.ForeColor = Color.FromArgb(0, 0, 0); ;
    this.searchTextControl.Location = new System.Drawing.Point(422, 50);
    this.searchTextControl.Name = "searchTextControl";
    this.searchTextControl.SelectionStart = 0;
    this.searchTextControl.Size = new System.Drawing.Size(137, 24);
    this.searchTextControl.TabIndex = 7;
    this.searchTextControl.SearchTextChanged += new System.EventHandler(this.searchTextControl_SearchTextChanged);
    // 
    // labelFilter
    //
    this.labelFilter.Location = new System.Drawing.Point(13, 55);
    this.labelFilter.Name = "labelFilter";
    this.labelFilter.TabIndex = 9;
    this.labelFilter.Text = "Filter:";
    this.labelFilter.AutoSize = true;
    this.labelFilter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
    this.labelFilter.Click += new System.EventHandler(this.labelFilter_Click);
    // 
    // labelSearch
    // 
    this.labelSearch.Location = new System.Drawing.Point(378, 50);
    this.labelSearch.Name = "labelSearch";
    this.labelSearch.TabIndex = 8;
    this.labelSearch.Text = "Search:";
    this.labelSearch.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
    this.labelSearch.Click += new System.EventHandler(this.labelSearch_Click);
    // 
    // buttonOK
    // 
    this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
    this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.buttonOK.Location = new System.Drawing.Point(626, 496);
    this.buttonOK.Name = "buttonOK";
    this.buttonOK.Size = new System.Drawing.Size(75, 23);
    this.buttonOK.TabIndex = 9;
    this.buttonOK.Text = "OK";
    this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
    // 
    // buttonCancel
    // 
    this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
    this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
    this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
    this.buttonCancel.Location = new System.Drawing.Point(706, 496);
    this.buttonCancel.Name = "buttonCancel";
    this.buttonCancel.Size = new System.Drawing.Size(75, 23);
    this.buttonCancel.TabIndex = 10;
    this.buttonCancel.Text = "Abbrechen";
    this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
    // 
    // ctxMenu
    // 
    this.ctxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miNew,
            this.miDelete});
    // 
    // miNew
    // 
    this.miNew.Index = 0;
    this.miNew.Text = "Neue Kategorie";
    this.miNew.Click += new System.EventHandler(this.miNew_Click);
    // 
    // miDelete
    // 
    this.miDelete.Index = 1;
    this.miDelete.Text = "Kategorie löschen";
    this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
    //
    // tableCategories
    //
    this.tableCategories.AllowDrop = true;
    this.tableCategories.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left)));
    this.tableCategories.BackColor = System.Drawing.SystemColors.Control;
    this.tableCategories.CanChangeSelection = true;
    this.tableCategories.ContextMenu = this.ctxMenu;
    this.tableCategories.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
    this.tableCategories.HeaderHeight = 18;
    this.tableCategories.ImeMode = ImeMode.On;
    this.tableCategories.ItemHeight = 16;
    this.tableCategories.Location = new System.Drawing.Point(8, 8);
    this.tableCategories.Name = "tableCategories";
    this.tableCategories.ScrollBarAlwaysVisible = false;
    this.tableCategories.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
    this.tableCategories.Size = new System.Drawing.Size(192, 484);
    this.tableCategories.TabIndex = 12;
    this.tableCategories.SelectionChanged += new Table<CategoryWrapper>.SelectionChangedHandler(this.tableCategories_SelectionChanged);
    // 
    // buttonDownloadList
    // 
    this.buttonDownloadList.Anchor = (AnchorStyles.Top|AnchorStyles.Left);
    this.buttonDownloadList.Location = new System.Drawing.Point(378, 49);
    this.buttonDownloadList.Name = "buttonDownloadList";
    this.buttonDownloadList.AutoSize = true;
    this.buttonDownloadList.TabIndex = 13;
    this.buttonDownloadList.Text = "Download List";
    this.buttonDownloadList.UseVisualStyleBackColor = true;
    this.buttonDownloadList.Click += new System.EventHandler(this.buttonDownloadList_Click);
    this.buttonDownloadList.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
    // 
    // GroupCategoriesForm
    // 
    this.CancelButton = this.buttonCancel;
    this.ClientSize = new System.Drawing.Size(786, 526);
    this.Controls.Add(this.tableCategories);
    this.Controls.Add(this.buttonCancel);
    this.Controls.Add(this.buttonOK);
    this.Controls.Add(this.panelFrame);
    this.Controls.Add(this.buttonDelete);
    this.Controls.Add(this.buttonNew);
    this.MaximizeBox = false;
    this.Name = "GroupCategoriesForm";
    this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
    this.Text = "Kategorien verwalten";
    this.Closed += new System.EventHandler(this.GroupCategoriesForm_Closed);
    this.Activated += new System.EventHandler(this.GroupCategoriesForm_Activated);
    this.Load += new System.EventHandler(this.GroupCategoriesForm_Load);
    this.panelFrame.ResumeLayout(false);
    this.panelFrame.PerformLayout();
    this.ctxMenuNewsgroups.ResumeLayout(false);
    this.ResumeLayout(false);

}
#endregion


void GroupCategoriesForm_Closed(object sender, EventArgs e)
{
    Dispose();
}



/// <summary>
/// Closes without CommitChanges, so staged names, group lists, additions and deletions are dropped.
/// </summary>
void buttonCancel_Click(object sender, EventArgs e)
{
    Close();
}

void buttonOK_Click(object sender, EventArgs e)
{
    CommitChanges();
    Close();
}


void miDelete_Click(object sender, EventArgs e)
{
    DeleteCategory();
}

void buttonDelete_Click(object sender, EventArgs e)
{
    DeleteCategory();
}


void buttonNew_Click(object sender, EventArgs e)
{
    NewCategory();    
}


void miNew_Click(object sender, EventArgs e)
{
    NewCategory();
}



/// <summary>
/// Returns the live staged list, which callers change in place; a null entry is replaced by a new
/// empty list stored in the map.
/// </summary>
List<string> GetGroupsForCategory(NewsgroupList.Category cat)
{
    List<string> groups = categoryToGroups[cat];
    if(groups == null) {
        categoryToGroups[cat] = groups = new List<string>();
    }
    return groups;
}

public string GetCategoryName(NewsgroupList.Category cat)
{
    string name = categoryToName[cat];
    if(name == null) {
        categoryToName[cat] = name = cat.Name;
    }
    return name;
}

void DeleteCategory()
{
    // Iterates a copy because DeleteCategory removes items from the table being read.
    foreach(CategoryWrapper category in new List<CategoryWrapper>(tableCategories.GetSelectedItems())) {
        DeleteCategory(category.Category);
    }
    tableCategories.Refresh();
}
/// <summary>
/// Dropping the category from both maps is what makes CommitChanges remove it from the subscribed
/// list. The table item is found with a new wrapper for the same category, as RenameCategory also
/// does.
/// </summary>
public void DeleteCategory(NewsgroupList.Category cat)
{
    if(cat == null) {
        return;
    }

    listenEvents = false;
    try {
        tableCategories.Items.Remove(new CategoryWrapper(this,cat));
        categoryToGroups.Remove(cat);
        categoryToName.Remove(cat);
        // Clears the editor whichever category was deleted, since the current one may be gone.
        SelectCategory(null);
    }
    finally {
        listenEvents = true;
    }

}




void NewCategory()
{
    listenEvents = false;
    try {
        NewsgroupList.Category cat = new NewsgroupList.Category(resources["name_new_category"]);
        // Selected before the wrapper is added, while listenEvents is false, so the table's
        // selection handler does not react to the additions below.
        SelectCategory(cat);

        CategoryWrapper category = new CategoryWrapper(this, cat);
        tableCategories.Items.Add(category);
        tableCategories.SetSelectedItem(category);
        // The new category's own group list becomes its staged list.
        categoryToGroups[cat] = cat.Newsgroups;

        tableCategories.Refresh();
    }
    finally {
        listenEvents = true;
    }



    // Focuses the name box with the default name fully selected so typing replaces it.
    textBoxName.Focus();
    textBoxName.SelectionStart = 0;
    textBoxName.SelectionLength = textBoxName.Text.Length;
}
/// <summary>
/// An empty name falls back to the default new-category name; an unchanged name does nothing. The
/// table item is replaced with a fresh wrapper so the list redraws the new name.
/// </summary>
void RenameCategory(string newName)
{
    if(StringUtil.IsEmpty(newName)) {
        newName = resources["name_new_category"];
    }
    listenEvents = false;
    try {
        NewsgroupList.Category cat = currentCategory;
        if(cat == null) { 
            return;
        }
        if(GetCategoryName(cat) == newName) {
            return;
        }
        categoryToName[cat] = newName;

        CategoryWrapper category = new CategoryWrapper(this, cat);
        int i = tableCategories.Items.IndexOf(category);
        if(i != -1) {
            tableCategories.Items[i] = category;
        }

        tableCategories.Refresh();
    }
    finally {
        listenEvents = true;
    }

}


/// <summary>
/// Does nothing when no category is selected; ToggleNewsgroups calls this only for names newly
/// added to the selected set.
/// </summary>
void AddGroupToCategory(string groupName)
{
    if(currentCategory == null) {
        return;
    }

    GetGroupsForCategory(currentCategory).Add(groupName);
}

void RemoveGroupFromCategory(string groupName)
{
    if(currentCategory == null) {
        return;
    }

    GetGroupsForCategory(currentCategory).Remove(groupName);
}



/// <summary>
/// Only typing by the user renames; SelectCategory fills the box with listenEvents off.
/// </summary>
void textBoxName_TextChanged(object sender, EventArgs e)
{
    if(listenEvents) {
        RenameCategory(textBoxName.Text);
    }
}



void SelectCategory(NewsgroupList.Category cat)
{

    // Reselecting the current category does nothing, which keeps the group table's scroll position
    // and search text.
    if(currentCategory == cat) {
        return;
    }

    currentCategory = cat;


    listenEvents = false;
    try {
        if(cat != null) {
            textBoxName.Enabled = true;
            textBoxName.Text = GetCategoryName(cat);
            textBoxName.Select(0,0); // don't select
            searchTextControl.Enabled = true;
            searchTextControl.Text = string.Empty;
            // The icon combo index is the stored icon id; its change handler writes the same value
            // back because currentCategory is already set.
            comboBoxIcon.SelectedIndex = cat.IconID;
            comboBoxFilter.Enabled = true;
            selected = new Set<string>(GetGroupsForCategory(cat));
            tableCategories.SetSelectedItem(new CategoryWrapper(this, cat));
            // Uses the filter saved for this category, else the best match for its groups, else
            // index 0. Setting the combo raises its change handler, which does not check
            // listenEvents, so the list is rebuilt there as well as below.
            NewsgroupFilter filter = GetFilterForCategory(cat);
            if(filter != null) {
                comboBoxFilter.SelectedItem = filter;
            }
            else {
                comboBoxFilter.SelectedIndex = 0;
            }
            UpdateGroupList();
        }
        else {
            textBoxName.Text = string.Empty;
            textBoxName.Enabled = false;
            searchTextControl.Enabled = false;
            searchTextControl.Text = string.Empty;
            comboBoxFilter.Enabled = false;
            selected.Clear();
            tableSelect.Enabled = false;
            tableSelect.Items.Clear();
            tableSelect.ScrollTo(0);
            tableSelect.Refresh();
        }
        buttonDelete.Enabled = (cat != null);
        if(cat != null) {
            tableSelect.Focus();
        }
    }
    finally {
        listenEvents = true;
    }


}


void SetFilterForCategory(NewsgroupList.Category cat, NewsgroupFilter filter)
{
    if(cat == null || filter == null || !filterToID.ContainsKey(filter)) {
        return;
    }

    string id = filterToID[filter];
    // The key uses the category's committed name, not the staged name.
    AppConfig.Instance.Set("mgcat:" + cat.Name,id);
}

NewsgroupFilter GetFilterForCategory(NewsgroupList.Category cat)
{
    if(cat == null) {
        return null;
    }

    string id = AppConfig.Instance.GetString("mgcat:" + cat.Name);
    if(StringUtil.IsNotEmpty(id) && idToFilter.ContainsKey(id)) {
        return idToFilter[id];
    }

    return GetBestMatchingFilterForCategory(cat);
}

/// <summary>
/// Counts the category ids of each staged group, looked up among all groups and then among
/// subscribed ones, and picks the most frequent. For groups with ids {5,7}, {5} and {9} the counts
/// are 5:2, 7:1, 9:1, giving "cat:5". Because the comparison is strict, a tie keeps the first id
/// reached in dictionary order. If that id has no registered filter, or no group has ids, the "all"
/// filter is returned, else null.
/// </summary>
NewsgroupFilter GetBestMatchingFilterForCategory(NewsgroupList.Category cat) 
{

    if(cat == null) {
        return null;
    }


    // count the number of category ID's ("11125" "354534")
    Dictionary<int,int> id2count = new Dictionary<int,int>();

    List<string> catNames = GetGroupsForCategory(cat);
    if(catNames != null) {
        foreach(string name in catNames) {
            Newsgroup group = NewsgroupList.AllGroups.Find(name);
            if(group == null) {
                group = NewsgroupList.Subscribed.Find(name);
            }

            if(group == null) {
                continue;
            }

            if(group.CategoryIDs == null) {
                continue;
            }

            foreach(int id in group.CategoryIDs) {

                if(id2count.ContainsKey(id)) {
                    id2count[id]++; // increment
                }
                else {
                    id2count[id] = 1;
                }
            }
        }
    }

    // find the category with the highest count
    int maxID = 0;
    int maxCount = 0;
    foreach(int id in id2count.Keys) {
        if(id2count[id] > maxCount) {
            maxID = id;
            maxCount = id2count[id];
        }
    }

    if(maxCount >= 1) {
        string id = "cat:" + maxID;
        if(idToFilter.ContainsKey(id)) {
            return idToFilter[id];
        }
    }
    
    // if all else fails, return 'all newsgroups';
    NewsgroupFilter ret;
    if(idToFilter.TryGetValue("all",out ret)) {
        return ret;
    }

    return null;
}


/// <summary>
/// Rebuilds the right table from one of three sources: subscribed groups, subscribed groups that
/// are checked, or every known group passed through the filter. The search text narrows each
/// source, and an empty search matches all.
/// </summary>
void UpdateGroupList()
{

    List<Newsgroup> groups = new List<Newsgroup>();

    StringSearch search = null;
    string searchText = searchTextControl.Text;
    if(StringUtil.IsNotEmpty(searchText)) {
        search = StringSearch.Parse(searchText);
    }
    
    // by default, the "all groups" filter is active
    NewsgroupFilter filter = comboBoxFilter.SelectedItem as NewsgroupFilter;
    if(filter == null) {
        filter = new NewsgroupFilterAllGroups();
    }

    if(filter is NewsgroupFilterSubscribed) {
        foreach(Newsgroup group in NewsgroupList.Subscribed) {
            if(Matches(group,search)) {
                groups.Add(group);
            }
        }
    }
    else if(filter is NewsgroupFilterAssignedCategory) {
        // dirty hack - we take the filter so we know that we have to filter by set 'selected'
        foreach(Newsgroup group in NewsgroupList.Subscribed) {
            if(selected.Contains(group.Name) && Matches(group,search)) {
                groups.Add(group);
            }
        }
    }
    else {
        // filter all groups which get the text of the filter
        foreach(Newsgroup group in NewsgroupList.AllGroups) {
            if(filter.Filter(group,false)) {
                if(Matches(group,search)) {
                    groups.Add(group);
                }
            }
        }
    }

    // With the erotic filter setting on, those groups are dropped whatever filter is chosen.
    if(AppConfig.Instance.GetFilterErotic()) {
        groups = NntpUtil.RemoveEroticNewsgroups(groups);
    }

    SortNewsgroups(groups);
    
    tableSelect.Enabled = true;
    tableSelect.Items = groups;
    tableSelect.SetNoSelection();
    tableSelect.ScrollTo(0);
    tableSelect.Refresh();

    // A search with no hits in the assigned-groups view switches to "all groups". That raises the
    // combo handler, which rebuilds the list again and saves "all" as this category's filter;
    // index 1 keeps the search text, which the handler clears only at index 0.
    if(search != null && groups.Count == 0 && comboBoxFilter.SelectedIndex == 0) {
        comboBoxFilter.SelectedIndex = 1; // "all groups"
    }

}

/// <summary>
/// Only the name and size columns reorder the list; any other column leaves it as built. A
/// descending flag keeps the comparer's order, otherwise it is reversed.
/// </summary>
void SortNewsgroups(List<Newsgroup> list)
{
    if(sort == "newsgroup") {
        list.Sort(new Newsgroup.SortName());
        if(!sortDown) {
            list.Reverse();
        }
    }
    else if(sort == "size") {
        list.Sort(new Newsgroup.SortSize());
        if(!sortDown) {
            list.Reverse();
        }
    }
}


bool Matches(Newsgroup group, StringSearch search)
{
    return (search == null || search.Search(group.Name));
}




/// <summary>
/// The combo position of a filter follows the order of AddFilter calls.
/// </summary>
void AddFilter(string id,NewsgroupFilter filter)
{
    comboBoxFilter.Items.Add(filter);
    idToFilter[id] = filter;
    filterToID[filter] = id;
}

void InitFilters()
{

    comboBoxFilter.Items.Clear();

    // Must stay first: ToggleFilter, UpdateGroupList and comboBoxFilter_SelectedIndexChanged treat
    // index 0 as the assigned-category view and index 1 as all groups.
    AddFilter("category",new NewsgroupFilterAssignedCategory());

    AddFilter("all",new NewsgroupFilterAllGroups());
    AddFilter("all_binary",new NewsgroupFilterAllBinary());
    AddFilter("all_text",new NewsgroupFilterText());


    comboBoxFilter.SelectedIndex = 0;
    comboBoxFilter.GetText = item => item.ToString();
    comboBoxFilter.GetIcon = item => Images.Get(((NewsgroupFilter)item).GetIcon());
    
}


/// <summary>
/// Adds new categories and applies staged names, then walks a copy of the subscribed categories,
/// since RemoveCategory changes that list, removing any missing from the staged map and replacing
/// the groups of the rest. Each replacement passes false and returns whether something changed; one
/// OnCategoriesChanged follows if any did.
/// </summary>
void CommitChanges()
{
    NewsgroupList list = NewsgroupList.Subscribed;

    foreach(NewsgroupList.Category cat in categoryToGroups.Keys) {
        if(! list.CategoriesFiltered.Contains(cat)) {
            list.AddCategory(cat);
        }

        string name = categoryToName[cat];
        list.RenameCategory(cat,name);
    }

    bool fireEvent = false;
    foreach(NewsgroupList.Category cat in new List<NewsgroupList.Category>(list.CategoriesFiltered)) {
        if(! categoryToGroups.ContainsKey(cat)) {
            list.RemoveCategory(cat);
            continue;
        }
        fireEvent |= NewsgroupList.ReplaceGroupsInCategory(cat,categoryToGroups[cat],false);
    }

    if(fireEvent) {
        NewsgroupList.Subscribed.OnCategoriesChanged();
    }
}


void GroupCategoriesForm_Load(object sender, EventArgs e)
{

    using(Graphics g = CreateGraphics()) {
        // One Graphics object serves all button and layout fix-ups and is disposed at the end.
        WinUtil.FixOKCancel(this,buttonOK,buttonCancel);

        WinUtil.FixButtons(g,new Control[] {
            buttonNew,buttonDelete
        });
        WinUtil.FixButtons(g,new Control[] {
            buttonOK,buttonCancel,
        });
        
        WinUtil.FixLayout(g,new object[] {
            labelName,textBoxName,labelFolderTypeIcon,comboBoxIcon,            
        });

        WinUtil.FixLayout(g,new object[] {
            labelFilter,comboBoxFilter,buttonDownloadList,labelSearch,searchTextControl,
        });
        WinUtil.FixLayout(g,new object[] {
            buttonDelete,20
        });
    }
    return;

}

void tableSelect_ClickItem(Newsgroup group, int index, string column)
{
    AppLog.Trace("table","tableSelect_ClickItem" + (group == null ? "null" : group.Name) +" in column " + column);

    // Only a click in the checkbox column toggles, and only the clicked row.
    if(column == "select" && group != null) {
        List<Newsgroup> list = new List<Newsgroup>();
        list.Add(group);
        ToggleNewsgroups(list);
    }
}

void tableSelect_DoubleClickItem(Newsgroup group, int index, string column)
{
    // A double-click outside the checkbox column toggles every selected row together.
    if(column != "select") {
        ToggleNewsgroups(tableSelect.GetSelectedItems());
    }
}



/// <summary>
/// If every given group is already checked, all are unchecked; otherwise all are checked. With two
/// rows of which one is checked, both end up checked, and only the one newly added to the set is
/// appended to the staged list. An empty list takes the uncheck branch and changes nothing.
/// </summary>
void ToggleNewsgroups(List<Newsgroup> newsgroups)
{
    bool hasNewsgroup = true;
    foreach(Newsgroup group in newsgroups) {
        if(!selected.Contains(group.Name)) {
            hasNewsgroup = false;
        }
    }

    bool select = !hasNewsgroup;

    if(select) {
        foreach(Newsgroup group in newsgroups) {
            if(selected.Add(group.Name)) {
                AddGroupToCategory(group.Name);
            }
        }
    }
    else {
        foreach(Newsgroup group in newsgroups) {
            if(selected.Remove(group.Name)) {
                RemoveGroupFromCategory(group.Name);
            }
        }
    }

    tableSelect.Refresh();
}




/// <summary>
/// Only checks the rows currently listed and never unchecks; groups already in the set are not
/// appended again.
/// </summary>
void ToggleAllNewsgroups()
{
    foreach(Newsgroup group in tableSelect.Items) {
        if(selected.Add(group.Name)) {
            AddGroupToCategory(group.Name);
        }
    }

    return;
}





void tableCategories_SelectionChanged(List<CategoryWrapper> selectedItems)
{
    if(!listenEvents) {
        return;
    }

    int numSelected = tableCategories.GetSelectedItems().Count;

    // With zero or one category selected the editor follows the selection; with several it is
    // cleared but Delete stays enabled so DeleteCategory removes all of them.
    if(numSelected == 0 || numSelected == 1) {
        CategoryWrapper selected = tableCategories.GetSelectedItem();
        SelectCategory(selected == null ? null : selected.Category);
    }
    else {
        SelectCategory(null);
        buttonDelete.Enabled = true;
    }
}




void comboBoxFilter_SelectedIndexChanged(object sender, EventArgs e)
{
    // Returning to the assigned-groups view clears the search text.
    if(comboBoxFilter.SelectedIndex == 0) {
        searchTextControl.Text = string.Empty;
    }

    NewsgroupFilter filter = comboBoxFilter.SelectedItem as NewsgroupFilter;
    // Saves the choice for the current category; SetFilterForCategory ignores a null category.
    SetFilterForCategory(currentCategory, filter);
    UpdateGroupList();
}

void comboBoxIcon_SelectedIndexChanged(object sender, EventArgs e)
{
    // Icon changes are ignored when no category is active. IconID is the index in comboBoxIcon,
    // so the order of the items added in InitIcons is what gets stored.
    if(currentCategory == null) {
        return;
    }

    currentCategory.IconID = comboBoxIcon.SelectedIndex;
}

void searchTextControl_SearchTextChanged(object sender, EventArgs e)
{
    UpdateGroupList();
}



void tableSelect_Sort(List<Newsgroup> list, string column, bool down)
{
    // Recorded so later rebuilds in UpdateGroupList keep this order.
    sort = column;
    sortDown = down;
    SortNewsgroups(list);
}




void GroupCategoriesForm_Activated(object sender, EventArgs e)
{
    // Focus goes to the group table only when exactly one group is checked.
    if(selected.Count == 1) {
        tableSelect.Focus();
    }
    else {
        tableCategories.Focus();
    }
}


void buttonDownloadList_Click(object sender, EventArgs e)
{
    DownloadGroups downloadGroups = new DownloadGroups();
    downloadGroups.Location = new Point(this.Left + 50,this.Top+50);
    downloadGroups.ShowDialog();
    // Rebuilds the list after the modal download so newly fetched groups appear.
    UpdateGroupList();
}

void labelFilter_Click(object sender, EventArgs e)
{
    ToggleFilter();
}

void labelSearch_Click(object sender, EventArgs e)
{
    searchTextControl.Focus();
}

void labelName_Click(object sender, EventArgs e)
{
    textBoxName.Focus();
}

void miOpenNewsgroup_Click(object sender, EventArgs e)
{
    Newsgroup group = tableSelect.GetSelectedItem();
    if(group != null) {
        AppCommandsWindows.Instance.OpenNewsgroup(group);
    }
}

void miSelectAllNewsgroups_Click(object sender, EventArgs e)
{
    // Shows the busy state while every listed row is checked and the form redraws.
    WinUtil.SetBusy(this,true);
    ToggleAllNewsgroups();
    this.Refresh();
    WinUtil.SetBusy(this,false);
}


void ctxMenuNewsgroups_Opening(object sender, System.ComponentModel.CancelEventArgs e)
{
    // Opening a newsgroup needs exactly one selected row, matching miOpenNewsgroup_Click, which
    // reads a single selected item.
    miOpenNewsgroup.Enabled = (tableSelect.GetSelectedItems().Count == 1);
}


private enum ActionEnum
{
    NewCategory = 0,
    DeleteCategory = 1,
    RenameCategory = 2,
    AddGroupToCategory = 3,
    RemoveGroupFromCategory = 4,
}

}

}
