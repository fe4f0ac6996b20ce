/*
 * Shows a list of garnefens in a sortable table, with a toolbar above it and a right-click menu.
 * The columns are built when the toolbar's Load event fires. Open then fills the table, resets the
 * toolbar to an empty selection and wires in the context menu. Changes to the table selection
 * update the toolbar's buttons. A double-click opens the garnefen in a view chosen by the clicked
 * column, and each sort request stores its column and direction in fields before sorting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using NntpApp;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.controls.tablelayer;
using NntpApp.nntp;


namespace NntpApp.garnefen
{


public class GarnefenListPanel : UserControl
{
	private IContainer components = null;
	
	public GarnefenListPanel()
	{		
		InitializeComponent();     
		WinUtil.InitColors(this);		
	}	     

	public void Open(List<Garnefen> garnefens)
	{
		// A null list is treated as empty, so the table and toolbar below always receive a list.
		if (garnefens==null) garnefens=new List<Garnefen>();

		table.ReplaceItems(garnefens);
		// The toolbar is reset to no selection, which disables its item buttons, because the old
		// selection does not belong to the new items.
		toolbar.SetThreads(new List<Garnefen>());
		
		// The placeholder menu from InitializeComponent is swapped for the application-specific
		// one; the cast expects the factory to return a GarnefenContextControlBase.
		ctxMenu = (GarnefenContextControlBase)GraphicsUtil.ReplaceSimpleControls(
            this, ctxMenu, AppSpecific.Instance.CreateGarnefenContextMenu());

	    // The menu asks for the selection through this delegate, so it reads the table's selection
	    // at the moment it needs it, not when Open ran.
	    ctxMenu.SetSelectionSource(new GarnefenContextControlBase.SelectionSource( ()=>{
            return GetSelectedGarnefens();
	    }) );

		table.ContextMenuStrip = ctxMenu.GetContextMenu();
		// Only the menu's strip is used from here on, now attached to the table, so the hidden
		// host control is taken out of the panel.
		Controls.Remove(ctxMenu);

		table.SetSort(null,true);
	}

	public void Clear()
	{
		Open(new List<Garnefen>());			
	}

	private void InitTable()
	{		
		// Columns are added left to right with widths in pixels; the status column is capped at
		// its 20 pixel width.
		var c = table.AddColumn("status",String.Empty,20);
		c.MaxWidth = 20;
		c.AddImage(colStatus,20);

        c = table.AddDateColumn("date", "Date", colDate, 70);
        c = table.AddSizeColumn("size", "Size", colSize, 55);
        c = table.AddCountColumn("count", "Num", colCount, 30);        
        
        c = table.AddColumn("info", String.Empty, 16);
        c.AddImage(colInfo, 16);
        c.CanResize = false;

        c = table.AddRatingColumn("rating", String.Empty, 63);
        c.AddImage(colRating, 63);

        table.AddLayerElement(new GarnefenLayerElement());

		c = table.AddColumn("title", "Title", 300);
        c.AddTextStyle( colTitle );

		table.Localize( XResource.Section("Newsgroup Garnefens Tab"));
	}

	private Image colStatus(Garnefen fg)
	{		
		return Images.Get( NntpUtil.GetThreadIcon(fg,true,true) );
	}

	private Image colRating(Garnefen fg)
	{
		return Images.Get( NntpUtil.GetThreadRatingStars(fg) );
	}

    private XTextStyle colTitle(Garnefen fg)   
    {
		return NntpUtil.GetThreadTitle(fg);       		
    }

    private XTextStyle colCount(Garnefen fg)
    {
		XTextStyle t = new XTextStyle( fg.CountFiles.ToString() );
		t.Align = 0;
        // A count of one or zero is drawn in dim gray, so a count of 1 is grey while 2 keeps the
        // default color.
        if (fg.CountFiles<=1) t.Color = XColor.DimGray;
		return t;
    }

    private XTextStyle colSize(Garnefen fg)
    {
		return NntpUtil.FormatSizeStyle(fg.Size);        
    }

    private XTextStyle colNewsgroup(Garnefen fg)
    {
		XTextStyle t = new XTextStyle(fg.Newsgroup);
		t.Shorten = TextShortenAlgorithm.NewsgroupAB;
		return t;
    }


    private String colDate( Garnefen fg )
    {
		return NntpUtil.FormatDateYear( fg.LastDate );
    }

    private Image colInfo(Garnefen fg)
    {
        return fg.IsNfo? Images.InfoSmall : null;
    }
 
    /// <summary>
    /// InitTable runs from the toolbar's Load event, so the columns exist only after the toolbar
    /// has loaded.
    /// </summary>
    private void toolbar_Load(object sender, EventArgs e)
    {
        InitTable();
    }

    private void table_SelectionChanged(List<Garnefen> selectedItems)
    {
	    toolbar.SetThreads(selectedItems);
    }

    private List<Garnefen> GetSelectedGarnefens()
    {
        return table.GetSelectedItems();
    }

    /// <summary>
    /// The clicked column picks the view: info opens Nfo when the garnefen has one, rating opens
    /// Comments when it has any, and anything else falls back to Overview.
    /// </summary>
    private void table_DoubleClickItem(Garnefen fg, int index, string column)
    {
        GarnefenView view = GarnefenView.Overview;
        if (column=="info" && fg!=null && fg.IsNfo ) 
        {
            view = GarnefenView.Nfo;
        }
        else if (column=="rating" && fg!=null && fg.NumComments>0)
        {
            view = GarnefenView.Comments;
        }        

        ServerUtil.OpenGarnefen(this,fg,view);    
    }

    private void table_Sort(List<Garnefen> list,String column,bool down)
    {
		// Column and direction are stored so Sort can use them; the table's list is passed to
		// NntpUtil.SortGarnefens.
		sortColumn = column;
		sortDown = down;

		Sort(list);
    }
    
	private void Sort(List<Garnefen> list)
	{
		NntpUtil.SortGarnefens( list, sortColumn, sortDown );
	}   

    private void GarnefenListPanel_Load(object sender, EventArgs e)
    {
        // The timer is bound to this panel and its table, and is created on Load, after
        // InitializeComponent has built the table.
        garnefenTimer = new NntpApp.controls.tablelayer.Timer<Garnefen>(this, table);            
    }

    //================================================================
           
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Designer Code

    private void InitializeComponent()
    {
		this.toolbar = new GarnefenToolbar();		
		this.table = new TableGarnefen();
		this.ctxMenu = new NntpApp.garnefen.GarnefenContextControlBase();		
		this.SuspendLayout();
		
		// toolbar   
		this.toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top |System.Windows.Forms.AnchorStyles.Left| System.Windows.Forms.AnchorStyles.Right)));
		this.toolbar.Location = new System.Drawing.Point(3, 3);
		this.toolbar.Name = "toolbar";
		this.toolbar.Size = new System.Drawing.Size(959, 36);
		this.toolbar.TabIndex = 1;
		this.toolbar.Load +=new EventHandler(toolbar_Load);
		// table   
		this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left| System.Windows.Forms.AnchorStyles.Right)));
		this.table.BackColor = System.Drawing.SystemColors.Control;
		this.table.CanChangeSelection = true;
		this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
		this.table.HeaderHeight = 18;
		this.table.ItemHeight = 16;
		this.table.Location = new System.Drawing.Point(3, 40);
		this.table.Name = "table";
		this.table.ScrollBarAlwaysVisible = false;
		this.table.SelectionMode = System.Windows.Forms.SelectionMode.One;
		this.table.Size = new System.Drawing.Size(959, 518);
		this.table.TabIndex = 0;				             
        this.table.SelectionChanged += new Table<Garnefen>.SelectionChangedHandler(this.table_SelectionChanged);
		this.table.Sort += new Table<Garnefen>.SortEventHandler(this.table_Sort);
		this.table.DoubleClickItem += new Table<Garnefen>.ClickItemHandler(table_DoubleClickItem);
		// ctxMenu   
		this.ctxMenu.Location = new System.Drawing.Point(441, 378);
		this.ctxMenu.Name = "ctxMenu";
		this.ctxMenu.Size = new System.Drawing.Size(159, 32);
		this.ctxMenu.TabIndex = 2;
		this.ctxMenu.Visible = false;		
		// GarnefenListPanel   
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.ctxMenu);
		this.Controls.Add(this.toolbar);
		this.Controls.Add(this.table);
		this.Name = "GarnefenListPanel";
		this.Size = new System.Drawing.Size(965, 558);
		this.Load += new EventHandler(GarnefenListPanel_Load);
		this.ResumeLayout(false);
	}	
	
	private TableGarnefen table;
		
	private GarnefenToolbar toolbar;	
	private GarnefenContextControlBase ctxMenu;	
	


	#endregion
	
	private String sortColumn;
	private bool sortDown;

    private Timer<Garnefen> garnefenTimer;
    
}



}
