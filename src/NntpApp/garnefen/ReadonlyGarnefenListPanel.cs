/*
 * Shows a list of Garnefen items in a multi-select table with a context menu, and passes selection
 * changes on to subscribers. The constructor builds the columns. Open replaces the rows and swaps
 * in the application's context menu, whose selection source reads the table's selection back
 * through GetSelectedGarnefens. Sorting is driven by the table's Sort event: table_Sort records
 * the column and direction in fields, then sorts the list it was given. A Timer is attached to the
 * table when the control loads.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.controls;
using NntpApp.controls.tablelayer;
using Table=NntpApp.controls.TableGarnefen;
using T=NntpApp.nntp.Garnefen;

namespace NntpApp.garnefen {
  public partial class ReadonlyGarnefenListPanel: UserControl {

    /// <summary>
    /// Holds the last sort the table asked for; Sort reads sortColumn and sortDown, so table_Sort
    /// must set them before calling it.
    /// </summary>
    string sortColumn;
    bool sortDown;
    Timer<T> garnefenTimer;
    long crosspostID;
    /// <summary>
    /// Backing delegate for the SelectionChanged event; table_SelectionChanged invokes it with the
    /// table as sender.
    /// </summary>
    EventHandler nf;

    public ReadonlyGarnefenListPanel()
    {
      InitializeComponent();
      InitTable();
      WinUtil.InitColors(this);
    }

    public event EventHandler SelectionChanged {
      // Each accessor rereads nf and retries the compare-and-swap until no other thread has
      // changed nf in between, so concurrent add or remove calls are not lost.
      add { EventHandler prev; do { prev = nf; } while(Interlocked.CompareExchange(ref nf, (EventHandler)Delegate.Combine(prev, value),  prev) !=  prev); }
      remove { EventHandler prev; do { prev = nf; } while(Interlocked.CompareExchange(ref nf, (EventHandler)Delegate.Remove(prev, value), prev) != prev); }
    }

    public void Open(List<T> garnefens)
    {
      // A null list is treated as empty, so the table is cleared rather than handed null.
      if (garnefens == null) {
        garnefens = new List<T>();
      }

      table.ReplaceItems(garnefens);

      ctxMenu = (GarnefenContextControlBase)GraphicsUtil.ReplaceSimpleControls(this, ctxMenu, AppSpecific.Instance.CreateGarnefenContextMenu());
      // The source is a callback, so the menu fetches the table's current selection each time it
      // calls it, not the selection at the time Open ran.
      ctxMenu.SetSelectionSource(new GarnefenContextControlBase.SelectionSource(() => {
        return GetSelectedGarnefens();
      }));
      table.ContextMenuStrip = ctxMenu.GetContextMenu();
      // From here on only the menu strip is used, so the holder control is taken out of the panel.
      Controls.Remove(ctxMenu);

      table.SetSort(null, true);
    }

    public void Clear()
    {
      Open(new List<T>());
    }

    void InitTable()
    {
      // Replaces the designer's single selection so several rows can be picked; the Ctrl+A handler
      // relies on this.
      table.SelectionMode = SelectionMode.MultiExtended;
      table.KeyDown += new KeyEventHandler(table_KeyDown);
      table.SelectionChanged += new Table.SelectionChangedHandler(table_SelectionChanged);

      Table.Column c;
      c = table.AddColumn("reason", string.Empty, 150);
      c.AddTextStyle(new Table.GetTextStyle(colReason));
      c = table.AddColumn("status", string.Empty, 20);
      c.MaxWidth = 20;
      c.AddImage(new Table.GetImage(colStatus), 20);
      c = table.AddDateColumn("date", "Date", new Table.GetText(colDate), 70);
      c = table.AddSizeColumn("size", "Size", new Table.GetTextStyle(colSize), 55);
      c = table.AddCountColumn("count", "Num", new Table.GetTextStyle(colCount), 30);
      c = table.AddColumn("info", string.Empty, 16);
      c.AddImage(new Table.GetImage(colInfo), 16);
      c.CanResize = false;
      c = table.AddColumn("title", "Title", 300);
      c.AddTextStyle(new Table.GetTextStyle(colTitle));
      table.Localize(XResource.Section("Newsgroup Garnefens Tab"));
    }

    Image colStatus(T fg)
    {
      XImage name = NntpUtil.GetThreadIcon(fg, true, true);
      return Images.Get(name);
    }

    XTextStyle colReason(T fg)
    {
      // The reason column shows the comment count as dark green text, e.g. NumComments 3 becomes
      // "3".
      return new XTextStyle("" + string.Empty + fg.NumComments, XColor.DarkGreen);
    }

    XTextStyle colTitle(T fg)
    {
      return NntpUtil.GetThreadTitle(fg);
    }

    XTextStyle colCount(T fg)
    {
      XTextStyle item = new XTextStyle(fg.CountFiles.ToString());
      item.Align = 2;
      // Counts of 0 or 1 are dimmed; e.g. 1 file is shown in gray, 5 files in the default color.
      if (fg.CountFiles <= 1) {
        item.Color = XColor.DimGray;
      }
      return item;
    }

    XTextStyle colSize(T fg)
    {
      return NntpUtil.FormatSizeStyle(fg.Size);
    }

    XTextStyle colNewsgroup(T fg)
    {
      XTextStyle item = new XTextStyle(fg.Newsgroup);
      item.Shorten = TextShortenAlgorithm.Newsgroup;
      return item;
    }

    string colDate(T fg)
    {
      return NntpUtil.FormatDateYear(fg.LastDate);
    }

    Image colInfo(T fg)
    {
      // A null image leaves the info cell empty for items that are not NFO.
      return (fg.IsNfo ? Images.InfoSmall : null);
    }

    void toolbar_Load(object sender, EventArgs e)
    {
      InitTable();
    }

    void table_SelectionChanged(List<T> selectedItems)
    {
      if (nf != null) {
        nf(table, EventArgs.Empty);
      }
    }

    public List<T> GetSelectedGarnefens()
    {
      return table.GetSelectedItems();
    }

    void table_DoubleClickItem(T fg, int index, string column)
    {
      GarnefenView view = GarnefenView.Auto;
      // The clicked column picks the view. An NFO item clicked in "info" opens the file view, one
      // with comments clicked in "rating" opens comments, and anything else, including a null
      // item, uses Auto.
      if (column == "info" && fg != null && fg.IsNfo) {
        view = GarnefenView.File;
      } else if (column == "rating" && fg != null && fg.NumComments > 0) {
        view = GarnefenView.Comments;
      }

      ServerUtil.OpenGarnefen(this, fg, view);
    }

    void table_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.A && e.Control) {
        // Marked handled so the keystroke is not processed further after the select-all.
        e.Handled = true;
        table.SelectAll();
      }
    }

    void table_Sort(List<T> list, string column, bool down)
    {
      sortColumn = column;
      sortDown = down;
      Sort(list);
    }

    void Sort(List<T> list)
    {
      NntpUtil.SortGarnefens(list, sortColumn, sortDown);
    }

    void GarnefenListPanel_Load(object sender, EventArgs e)
    {
      garnefenTimer = new Timer<T>(this, table);
    }
  }
}
