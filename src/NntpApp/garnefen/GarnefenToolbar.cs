/*
 * Four toolbar buttons act on the garnefens selected in a list: open, comments, download and
 * preview. The owner pushes the selection in through SetThreads, or SetThread for one item.
 * SetThreads stores the whole list plus its first item and enables each button to match. The click
 * handlers then read those two fields. Every button starts disabled until a selection arrives.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.nntp;
using NntpApp.tracking;
using NntpApp.controls;
using NntpApp.wizard;

namespace NntpApp.garnefen
{
[IgnoreInTrackingPath]
public class GarnefenToolbar : UserControl
{
    public GarnefenToolbar()
    {
		InitializeComponent();
        InitToolbar();
		WinUtil.InheritBackColor(this, toolbar);
    }

    private void InitToolbar()
    {
		bOpen = toolbar.AddItem("bOpen",resources, resources["bOpen"], Images.Documents, new EventHandler(CmdOpen));
		bOpen.Enabled = false;
		
		bComments = toolbar.AddItem("bComments",resources, resources["bComments"], Images.Comments, new EventHandler(CmdComments));
		bComments.Enabled = false;
		
		bDownload = toolbar.AddItem("bDownload",resources, resources["bDownload"], Images.MagicWand, new EventHandler(CmdDownload));
		bDownload.Enabled = false;

		bPreview = toolbar.AddItem("bPreview",resources, resources["bPreview"], Images.MediaPlay, new EventHandler(CmdPreview));
		bPreview.Enabled = false;

		GraphicsUtil.InitDefaultToolbar(toolbar);
    }

    /// <summary>
    /// A null garnefen becomes an empty list, so both entry points share the enabling logic in
    /// SetThreads.
    /// </summary>
    public void SetThread(Garnefen garnefen)
    {        
        List<Garnefen> list = new List<Garnefen>();
        if (garnefen!=null) list.Add(garnefen);
        SetThreads(list);
    }

    public void SetThreads(List<Garnefen> threads)
    {                
        // The first selected garnefen serves the commands that act on one item; an empty list
        // leaves it null.
        if (threads.Count==0) thread = null;
        else thread = threads[0];
        
        this.threads = threads;

        // Download is enabled when at least one selected garnefen allows the download wizard; for
        // example, three selected items with one eligible still enable it, while Open needs
        // exactly one.
        bool anyEnabled = ListUtil.ContainsAny(threads, 
            delegate(Garnefen f) { return f.IsDownloadWizardEnabled(); });

        bool onlyOne = threads.Count==1;
        bOpen.Enabled = onlyOne;
        bDownload.Enabled = anyEnabled;
        // Comments and preview need a single selection with a positive GarnefenID; the && keeps
        // thread from being read unless exactly one item is selected.
        bComments.Enabled = onlyOne && thread.GarnefenID>0;
        bPreview.Enabled = onlyOne && thread.GarnefenID>0;
        
        this.downloadWizardEnabled = anyEnabled;

        toolbar.Invalidate();
    }

    private void CmdOpen(object obj, EventArgs ar)
    {
        if (thread!=null)
        {
            ServerUtil.OpenGarnefen( WinUtil.MainWindow.GetForm(), thread, false, true );
        }
    }

    private void CmdDownload(object obj, EventArgs arg)
    {        
        if (threads.Count>=1) 
        {           
            // The account check is skipped when NntpUtil.OnlyUploadGarnefens is true for the
            // selection; otherwise an unconfigured account stops the command here.
            if (!NntpUtil.OnlyUploadGarnefens(threads) 
                && !AppCommandsWindows.Instance.CheckAccountConfigured())
            {
                return;
            }

            // A single garnefen opens in its Download view; several go to the selection form,
            // which receives its own copy of the list.
            if (threads.Count==1)
            {
                ServerUtil.OpenGarnefen( ParentForm, threads[0], GarnefenView.Download );
            }
            else
            {                
                DownloadWizardSelectForm frm = new DownloadWizardSelectForm(new List<Garnefen>(threads));
                frm.Show();            
            }            
        }        
    }
    

    private void CmdComments(object obj, EventArgs arg)
    {                
        if (thread!=null && thread.GarnefenID!=0)
        {            
            ServerUtil.OpenGarnefen( this, thread, GarnefenView.Comments );
        }
    }

    private void CmdPreview(object obj, EventArgs arg)
    {
        if (thread!=null && thread.GarnefenID!=0)
        {
            // Preview needs a configured account unless the garnefen is flagged as an upload.
            if (!thread.FlagUpload && !AppCommandsWindows.Instance.CheckAccountConfigured()) {
                return;
            }
            
            AppCommandsWindows.Instance.DoGarnefenPreview(thread.GarnefenID, thread.Newsgroup);            
        }
    }
                  
    //----------------------------------------

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
	    this.toolbar = new NntpApp.controls.XToolbar();
	    this.SuspendLayout();
	    // 
	    // toolbar
	    // 
	    this.toolbar.BoundsSpacing = 2;
	    this.toolbar.Dock = System.Windows.Forms.DockStyle.Top;
	    this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
	    this.toolbar.ItemSpacing = 10;
	    this.toolbar.Location = new System.Drawing.Point(0, 0);
	    this.toolbar.MarginBottom = 5;
	    this.toolbar.MarginLeft = 10;
	    this.toolbar.MarginRight = 10;
	    this.toolbar.MarginTop = 5;
	    this.toolbar.Name = "toolbar";
	    this.toolbar.Size = new System.Drawing.Size(824, 36);
	    this.toolbar.TabIndex = 0;
	    // 
	    // ThreadButtonBar
	    // 
	    this.Controls.Add(this.toolbar);
	    this.Name = "ThreadButtonBar";
	    this.Size = new System.Drawing.Size(824, 36);
	    this.ResumeLayout(false);

    }

    #endregion

	private bool downloadWizardEnabled;	
	/// <summary>
	/// Shared by every toolbar instance; the button captions are looked up in it by the same names
	/// passed to AddItem.
	/// </summary>
	private static XResource resources = new XResource("Garnefen Toolbar");

	private System.ComponentModel.IContainer components = null;	
	private NntpApp.controls.XToolbar toolbar;
	private XToolbarItem bOpen;
	private XToolbarItem bComments;
	private XToolbarItem bDownload;
	private XToolbarItem bPreview;
	
	/// <summary>
	/// Starts empty so CmdDownload can read Count before any selection has been set.
	/// </summary>
	private List<Garnefen> threads = new List<Garnefen>();
    private Garnefen thread;

}
}
