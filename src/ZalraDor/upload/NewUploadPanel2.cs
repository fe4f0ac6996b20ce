using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

#if WXWIDGETS
using wx;
using wx.Forms;
#endif

using NntpApp;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.upload;
using NntpApp.util;

namespace ZalraDor.upload
{
public class NewUploadPanel2 : NewUploadPanel
{

private Upload upload = null;

/// <summary>
/// Static, so the last chosen category and group survive into the next upload's panel.
/// </summary>
private static NewsgroupFilter filter = null;
private static Newsgroup newsgroup = null;

private System.ComponentModel.IContainer components = null;
private NntpApp.controls.TableNewsgroupFilter categories;
private NntpApp.controls.TableNewsgroup groups;
private System.Windows.Forms.Label lblCat;
private NntpApp.controls.SearchTextControl search;
private System.Windows.Forms.Label lblSearch;

public NewUploadPanel2()
{
  InitializeComponent();

  InitCategories();
  InitGroups();

  categories.SelectionChanged += categories_SelectionChanged;

  lblCat.Text = resources["main.Selectgrcat"];
  lblSearch.Text = resources["main.Searchgroup"];

  categories.SetTabLabel(resources["main.dlgChooseNewsgroupCategory.Categories"]);
  groups.SetTabLabel(resources["main.dlgChooseNewsgroupCategory.Newsgroups"]);
}

public override void Init(Upload upload)
{
  // Start from the choice remembered from the previous upload; values already on the upload
  // override it below.
  NewsgroupFilter filter = NewUploadPanel2.filter;
  Newsgroup newsgroup = NewUploadPanel2.newsgroup;

  // Only a positive CategoryID is looked up; if no category filter matches, the remembered filter
  // stays.
  if (upload.CategoryID > 0)
  {
    IEnumerable<NewsgroupFilter> filters = PresetGroupCategory.GetCategoryFilterListUpload();
    foreach (NewsgroupFilter f in filters)
    {
      if (f is NewsgroupFilterCategory)
      {
        NewsgroupFilterCategory category = (NewsgroupFilterCategory) f;
        if (category.CategoryID == upload.CategoryID)
        {
          filter = f;
          break;
        }
      }
    }
  }

  if (StringUtil.IsNotEmpty(upload.Newsgroup))
  {
    newsgroup = NewsgroupList.AllGroups.Find(upload.Newsgroup);
  }

  if (filter != null)
  {
    if (filter is NewsgroupFilterCategory)
    {
      upload.CategoryID = ((NewsgroupFilterCategory) filter).CategoryID;
    }
    // The category must be selected and the group list rebuilt before the group is selected,
    // because FilterChanged replaces the items and clears any selection.
    categories.SetSelectedItem(filter);
    FilterChanged();
    categories.Refresh();
  }

  if (newsgroup != null)
  {
    upload.Newsgroup = newsgroup.Name;
    groups.SetSelectedItem(newsgroup);
    int i = groups.Items.IndexOf(newsgroup);
    // Keeps two rows above the chosen group visible; Math.Max handles the top rows and a group
    // missing from the list (IndexOf -1 gives -3, clamped to 0).
    groups.ScrollTo(Math.Max(0, i - 2));
    groups.Refresh();
  }

  // Set last, so selection handlers fired during Init see a null upload and don't clear or
  // overwrite its fields.
  this.upload = upload;
}

private void InitCategories()
{
  categories.Items.AddRange(PresetGroupCategory.GetCategoryFilterListUpload());

  NntpApp.controls.Table<NewsgroupFilter>.Column c = categories.AddColumn("", resources["main.dlgChooseNewsgroup.Category"], 100);
  c.CanMove = false;
  c.CanSort = false;
  c.CanResize = false;

  c.AddImage(delegate(NewsgroupFilter a)
  {
    return Images.Get(a.GetIcon());
  }, 20);
  c.AddText(delegate(NewsgroupFilter a)
  {
    return "" + a;
  });

  categories.RedirectInputToTextbox = TextControlAdapter.New(search);
}

private void InitGroups()
{
  NntpApp.controls.Table<Newsgroup>.Column c = groups.AddColumn("", resources["main.dlgChooseNewsgroup.Newsgroup"], 100);
  c.CanMove = false;
  c.CanSort = false;
  c.CanResize = false;

  c.AddImage(delegate(Newsgroup a)
  {
    return Images.Get(NntpUtil.GetNewsgroupIcon(a));
  }, 20);
  c.AddText(delegate(Newsgroup a)
  {
    return a.Name;
  });

  groups.RedirectInputToTextbox = TextControlAdapter.New(search);
}

/// <summary>
/// A new single category discards the remembered group, since it may not belong to the new list.
/// </summary>
private void categories_SelectionChanged(List<NewsgroupFilter> selected)
{
  FilterChanged();

  if (selected.Count == 1)
  {
    filter = selected[0];
    newsgroup = null;
  }
}

/// <summary>
/// Rebuilds the group list from the selected category and the search text, then resets focus,
/// selection and scroll.
/// </summary>
private void FilterChanged()
{
  NewsgroupFilter filter = categories.GetSelectedItem();
  if (filter == null)
  {
    return;
  }

  StringSearch search = null;
  String s = this.search.Text;
  if (StringUtil.IsNotEmpty(s))
  {
    search = StringSearch.Parse(s);
  }
  // For Freezone admins, any search text searches all binary groups and ignores the chosen
  // category.
  if (Program.IsFreezoneAdmin && search != null)
  {
    filter = new NewsgroupFilterAllBinary();
  }

  List<Newsgroup> result = new List<Newsgroup>();
  foreach (Newsgroup g in NewsgroupList.AllGroups)
  {
    if (filter.Filter(g, false))
    {
      if (search == null || search.Search(g.Name))
      {
        if (Filter(g))
        {
          result.Add(g);
        }
      }
    }
  }
  // Groups appear ordered by Newsgroup.SortSize, not by name.
  result.Sort(new Newsgroup.SortSize());

  groups.Items = result;
  groups.SetNoFocus();
  groups.SetNoSelection();
  groups.ScrollTo(0);

  groups.Refresh();
  CheckNextButtonEnabled();

  // After the admin override the filter is no longer a category, so CategoryID is left unchanged.
  if (this.upload != null && filter is NewsgroupFilterCategory)
  {
    upload.CategoryID = ((NewsgroupFilterCategory) filter).CategoryID;
  }
}

/// <summary>
/// Hides groups whose name contains "backfill" or ends with "wild".
/// </summary>
private Boolean Filter(Newsgroup a)
{
  return !(a.Name.Contains("backfill") || a.Name.EndsWith("wild"));
}

private void Form_Load(object sender, System.EventArgs e)
{
  lblSearch.Width = lblSearch.PreferredWidth;

  search.Left = lblSearch.Right + 4;
  search.Width = groups.Right-search.Left;
}

private void groups_SelectionChanged(List<Newsgroup> list)
{
  if (upload != null)
  {
    if (list.Count == 1)
    {
      Newsgroup g = list[0];

      upload.Newsgroup = g.Name;
      newsgroup = g;
    }
    else
    {
      // With no single group chosen the upload gets an empty name, but the remembered group is
      // kept.
      upload.Newsgroup = "";
    }
  }
  CheckNextButtonEnabled();
}

public override void CheckNextButtonEnabled()
{
  Parent.SetNextButtonEnabled(ValidCategoryID() && ValidGroup());
}

private Boolean ValidGroup()
{
  return groups.GetSelectedItems().Count >= 1;
}

private Boolean ValidCategoryID()
{
  // A CategoryID of 0 counts as no category chosen.
  return upload != null && upload.CategoryID != 0;
}

public override void PanelActivated()
{
  groups.Focus();
}

private void search_SearchTextChanged(object sender, System.EventArgs e)
{
  FilterChanged();
}

private void lblSearch_MouseHover(object sender, System.EventArgs e)
{
  SetFocusToSearch();
}

private void search_MouseHover(object sender, System.EventArgs e)
{
  SetFocusToSearch();
}

private void lblSearch_Click(object sender, System.EventArgs e)
{
  SetFocusToSearch();
}

private void SetFocusToSearch()
{
  search.Focus();
}

protected override void Dispose(bool disposing)
{
  if (disposing && (components != null))
  {
    components.Dispose();
  }
  base.Dispose(disposing);
}

private void InitializeComponent()
{
  this.lblCat = new System.Windows.Forms.Label();
  this.categories = new NntpApp.controls.TableNewsgroupFilter();
  this.groups = new NntpApp.controls.TableNewsgroup();
  this.search = new NntpApp.controls.SearchTextControl();
  this.lblSearch = new System.Windows.Forms.Label();
  this.SuspendLayout();

  this.lblCat.AutoSize = true;
  this.lblCat.Location = new System.Drawing.Point(12, 19);
  this.lblCat.Name = "lblCat";
  this.lblCat.Size = new System.Drawing.Size(64, 13);
  this.lblCat.TabIndex = 20;
  this.lblCat.Text = "";

  this.categories.BackColor = System.Drawing.SystemColors.Control;
  this.categories.CanChangeSelection = true;
  this.categories.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
  this.categories.HeaderHeight = 18;
  this.categories.ItemHeight = 16;
  this.categories.Location = new System.Drawing.Point(15, 44);
  this.categories.Name = "categories";
  this.categories.ScrollBarAlwaysVisible = false;
  this.categories.SelectionMode = System.Windows.Forms.SelectionMode.One;
  this.categories.Size = new System.Drawing.Size(186, 243);
  this.categories.TabIndex = 22;
  this.categories.SelectionChanged += new NntpApp.controls.Table<NewsgroupFilter>.SelectionChangedHandler(this.categories_SelectionChanged);

  this.groups.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
  this.groups.BackColor = System.Drawing.SystemColors.Control;
  this.groups.CanChangeSelection = true;
  this.groups.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
  this.groups.HeaderHeight = 18;
  this.groups.ItemHeight = 16;
  this.groups.Location = new System.Drawing.Point(207, 71);
  this.groups.Name = "groups";
  this.groups.ScrollBarAlwaysVisible = false;
  this.groups.SelectionMode = System.Windows.Forms.SelectionMode.One;
  this.groups.Size = new System.Drawing.Size(214, 216);
  this.groups.TabIndex = 21;
  this.groups.SelectionChanged += new NntpApp.controls.Table<Newsgroup>.SelectionChangedHandler(this.groups_SelectionChanged);
  this.groups.Load += new System.EventHandler(this.Form_Load);

  this.search.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
  this.search.Location = new System.Drawing.Point(256, 44);
  this.search.Name = "search";
  this.search.SelectionStart = 0;
  this.search.Size = new System.Drawing.Size(165, 21);
  this.search.TabIndex = 23;
  this.search.SearchTextChanged += new System.EventHandler(this.search_SearchTextChanged);
  this.search.MouseHover += new System.EventHandler(this.search_MouseHover);

  this.lblSearch.AutoSize = true;
  this.lblSearch.Location = new System.Drawing.Point(206, 48);
  this.lblSearch.Name = "lblSearch";
  this.lblSearch.Size = new System.Drawing.Size(44, 13);
  this.lblSearch.TabIndex = 24;
  this.lblSearch.Text = "";
  this.lblSearch.Click += new System.EventHandler(this.lblSearch_Click);
  this.lblSearch.MouseHover += new System.EventHandler(this.lblSearch_MouseHover);

  this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
  this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
  this.Controls.Add(this.lblSearch);
  this.Controls.Add(this.search);
  this.Controls.Add(this.categories);
  this.Controls.Add(this.groups);
  this.Controls.Add(this.lblCat);
  this.Name = "NewUploadPanel2";
  this.Size = new System.Drawing.Size(434, 316);
  this.ResumeLayout(false);
  this.PerformLayout();
}

}

}
