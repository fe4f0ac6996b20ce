/*
 * Shows thumbnails for one newsgroup, paged by date and page. Open stores the newsgroup and starts
 * a background thread that cancels any running loader on the UI thread. It then fetches the date
 * overviews over HTTP and picks the newest date. Back on the UI thread it builds the date links
 * and starts a ThumbnailNewsgroupLoader, which is handed this panel and its AddThumbnails and
 * SetupPages members. Date links reset to page 1, while page links and Previous/Next change
 * curPage. Every reload first cancels the previous loader under lock(this).
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NntpApp.controls;
using static NntpApp.controls.XTabControl;
using NntpApp.nntp;
using NntpApp.nntp.config;
using NntpApp.nntp.server;
using NntpApp.nntp.thumbnail;
using NntpApp.util;

namespace NntpApp.forms {
public class ThumbnailPanel : UserControl, IThumbnailPanel, TabSelectedListener
{
	private static XResource LOCALE = new XResource("forms.ThumbnailPanel");

	private Newsgroup newsgroup;
	private List<ThumbnailOverview> overviews = null;
	private ThumbnailOverview overviewCurrent = null;
	/// <summary>
	/// -1 means no date is selected; curPage counts from 1.
	/// </summary>
	private int curDate = -1;
	private int curPage = 1;
	/// <summary>
	/// At most one live loader; a replaced one is only flagged Canceled, not waited for.
	/// </summary>
	private ThumbnailNewsgroupLoader loader = null;
	private Label lblDate;
	private Label lblPage;
	private LinkListControl lclDates;
	private LinkListControl lclPages;
	private ThumbnailControl thumbnailControl1;
	private ImageButtonBar tbMenu;
	private NavigationButton navbar;

	private Container components = null;

	public ThumbnailPanel()
	{
		//
		// Required for Windows Form Designer support
		//
		InitializeComponent();

		FocusThumbnailPanel();

		tbMenu.SetArticleCommands(thumbnailControl1.ArticleCommands);

		navbar.PreviousClicked += new EventHandler(OnPreviousClicked);
		navbar.NextClicked += new EventHandler(OnNextClicked);

		navbar.AddHandler(this);
		navbar.AddHandler(thumbnailControl1);

		thumbnailControl1.miOpenNewsgroup.Visible = false;

		WinUtil.Translate(LOCALE, new Control[] {lblPage, lblDate});
		WinUtil.InitColors(this);
	}

	private void FocusThumbnailPanel()
	{
		this.thumbnailControl1.Focus();
	}

	public void Clear()
	{
		ClearThumbnails();
	}

	public void Open(Newsgroup newsgroup)
	{
		this.newsgroup = newsgroup;
		// The RPC runs off the UI thread; UI work goes back through RunInMainThreadWait, which
		// this thread waits on.
		ThreadUtil.StartThread("Load Thumbnail List", new ThreadStart(OnLoadStart));
	}

	private void OnLoadStart()
	{
		try
		{
			// Stops any old loader before the date and page fields are reset. If anything below
			// throws, it is logged and OnLoadEndMain never runs.
			ThreadUtilWindows.RunInMainThreadWait(this, new ThreadStart(OnLoadStartMain));

			curDate = -1;
			curPage = 1;
			overviews = GetThumbnailOverview(this.newsgroup);
			// An empty overview list gives null, so curDate stays -1 and nothing is marked
			// visited; OnLoadEndMain still runs and shows no date links.
			overviewCurrent = GetOverviewCurrent(overviews);
			if (overviewCurrent != null)
				curDate = overviewCurrent.Date;

			if (curDate != -1)
			{
				VisitedLinks.Instance.SetVisited(GetDateURI(curDate));
				VisitedLinks.Instance.SetVisited(GetPageURI(curDate, 1));
			}

			ThreadUtilWindows.RunInMainThreadWait(this, new ThreadStart(OnLoadEndMain));
		}
		catch (Exception ex)
		{
			AppLog.Log(ex);
		}
	}

    private List<ThumbnailOverview> GetThumbnailOverview(Newsgroup newsgroup)
    {
        // try/finally clears the busy state even when the RPC throws; the using block disposes the
        // client on both paths.
        WinUtil.SetBusy(this, true);
        try
        {
            using (RpcClient c = new RpcClient(RpcClient.ServerType.Http))
            {
				return c.GetThumbnailOverview(newsgroup);
            }
        }
        finally
        {
            WinUtil.SetBusy(this, false);
        }
    }

	private ThumbnailOverview GetOverviewCurrent(List<ThumbnailOverview> overviews)
	{
		ThumbnailOverview ret = null;
		foreach (ThumbnailOverview overview in overviews)
		{
			// Strict > keeps the first of equal dates.
			if (ret == null || overview.Date > ret.Date)
				ret = overview;
		}
		return ret;
	}

    private void AddDatesList(List<ThumbnailOverview> overviews)
    {
		// Works on a copy so sorting does not reorder the shared overviews field.
		overviews = new List<ThumbnailOverview>(overviews);
		
		overviews.Sort(new ThumbnailOverview.SortDate());
        overviews.Reverse();

        // When curDate is not in the list, for example -1, the window centres on index 0.
        int selIndex = 0;
        for (int i = 0; i < overviews.Count; i++)
        {
			if (curDate == overviews[i].Date)
			{
				selIndex = i;
				break;
			}
        }
        
        int indexStart = 0;
        int indexEnd = overviews.Count - 1;

        // Shows up to 5 dates either side of the selection. Example: 20 dates with selIndex 10
        // gives indexStart 5 and indexEnd 15, plus the first and last dates behind "..." markers.
        // With selIndex 3, indexStart stays 0 and indexEnd becomes 8.
        int numAroundSel = 5;
        if ((selIndex - indexStart) > numAroundSel)
			indexStart = selIndex - numAroundSel;
        if ((indexEnd - selIndex) > numAroundSel)
			indexEnd = selIndex + numAroundSel;

		this.lclDates.Clear();

        // Add endpoints
        if (indexStart != 0)
        {
            AddDateLink(overviews[0]);
			lclDates.AddText("...");
        }

		// Add between
		for (int i = indexStart; i <= indexEnd; i++)
        {
            AddDateLink(overviews[i]);
        }

        // Add endpoints
        if (indexEnd != overviews.Count - 1)
        {
			lclDates.AddText("...");
			AddDateLink(overviews[overviews.Count - 1]);
        }

        this.lclDates.Invalidate();
    }

    private void AddDateLink(ThumbnailOverview overview)
    {
		DateTime t = ThumbnailOverview.ToDateTime(overview.Date);
        string dateString = NntpUtil.FormatDateShort(t);

        // The selected date is plain text. Other dates become links that carry their overview as
        // the payload handed to OnClickLink.
        if (this.curDate == overview.Date)
        {
            lclDates.AddText(dateString);
        }
        else
        {
			bool visited = VisitedLinks.Instance.Contains(GetDateURI(overview.Date));
			lclDates.AddLink(dateString, visited, new LinkListControl.LinkClickedHandler(OnClickLink), overview);
        }
    }

	private string GetDateURI(int date)
	{
		// Key for VisitedLinks; it reads newsgroup, so Open must have run.
		return "ThumbnailPanel:dates:" + newsgroup.Name + ":" + date;
	}

	private string GetPageURI(int date, int page)
	{
		// Page -1 yields the key prefix with an empty page part, which SetupPages passes to
		// lclPages.
		return "ThumbnailPanel:pages:" + newsgroup.Name + ":" + date + ":" + (page == -1 ? "" : page.ToString());
	}

    public void SetupPages(int currentPage, int numPages, int totalCount)
    {
        // With no selected date the page links are emptied and the navbar is left unchanged.
        if (this.overviewCurrent == null)
        {
			lclPages.Clear();
			lclPages.Invalidate();
			return;
        }

        this.lclPages.SetupPages(currentPage, numPages, 8, new LinkListControl.LinkClickedHandler(OnChangePage), GetPageURI(this.curDate, -1));

        // Uses the curPage field, not the currentPage argument.
        navbar.SetPreviousEnabled((this.curPage > 1));
        navbar.SetNextEnabled(this.curPage < numPages);
    }

    public void SetNoResults()
    {
    }

	private void OnClickLink(object item)
	{
		// item is the overview stored by AddDateLink. Rebuilding the date list below turns the new
		// date into plain text.
		this.overviewCurrent = (ThumbnailOverview)item;
		this.curDate = overviewCurrent.Date;
		this.curPage = 1;

		VisitedLinks.Instance.SetVisited(GetDateURI(curDate));
		VisitedLinks.Instance.SetVisited(GetPageURI(curDate, 1));

		try
		{
			AddDatesList(overviews);
			// Page links stay empty until the new loader calls SetupPages.
			this.lclPages.Clear();
			LoadThumbnails();
		}
		catch (Exception ex)
		{
			AppLog.Log(ex);
		}
    }

    private void OnChangePage(Object item)
    {
		FocusThumbnailPanel();
		// item is a boxed int from a page link or from Previous/Next.
		this.curPage = (int)item;

		VisitedLinks.Instance.SetVisited(GetDateURI(curDate));
		VisitedLinks.Instance.SetVisited(GetPageURI(curDate, curPage));

		LoadThumbnails();
    }

	private void ClearThumbnails()
	{
		// Monitor locks are reentrant, so LoadThumbnails can call this and CancelThreads while
		// already holding the lock.
		lock(this)
		{
			thumbnailControl1.ClearThumbnails();
		}
	}

	private void LoadThumbnails()
	{
		lock(this)
		{
			ClearThumbnails();
			CancelThreads();
			loader = new ThumbnailNewsgroupLoader(this, this.curPage, this.curDate, this.newsgroup);
		}
	}

	private void UpdatePanel()
	{
		thumbnailControl1.Refresh();
	}

	private void CancelThreads()
	{
		lock(this)
		{
			if (loader != null)
			{
				// The loader is expected to poll Canceled; this thread does not stop it.
				loader.Canceled = true;
				loader = null;
			}
		}
	}

	protected override void Dispose( bool disposing )
	{
		if(disposing)
		{
			// Stops a running loader before the controls go away.
			CancelThreads();
			if(components != null)
				components.Dispose();
		}
		base.Dispose( disposing );
	}

	#region Component Designer generated code
	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.lclDates = new NntpApp.controls.LinkListControl();
		this.lclPages = new NntpApp.controls.LinkListControl();
		this.thumbnailControl1 = new ThumbnailControl();
		this.lblDate = new System.Windows.Forms.Label();
		this.lblPage = new System.Windows.Forms.Label();
		this.tbMenu = new NntpApp.controls.ImageButtonBar();
		this.navbar = new NntpApp.controls.NavigationButton();
		this.SuspendLayout();
		// 
		// lclDates
		// 
		this.lclDates.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.lclDates.ColorMouseOver = System.Drawing.Color.Red;
		this.lclDates.ColorNormal = System.Drawing.Color.MediumBlue;
		this.lclDates.ColorText = System.Drawing.Color.Black;
		this.lclDates.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Underline);
		this.lclDates.FontText = new System.Drawing.Font("Microsoft Sans Serif", 9F);
		this.lclDates.HSpace = 5;
		this.lclDates.Location = new System.Drawing.Point(64, 8);
		this.lclDates.Name = "lclDates";
		this.lclDates.Size = new System.Drawing.Size(480, 16);
		this.lclDates.TabIndex = 0;
		// 
		// lclPages
		// 
		this.lclPages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
					| System.Windows.Forms.AnchorStyles.Right)));
		this.lclPages.ColorMouseOver = System.Drawing.Color.Red;
		this.lclPages.ColorNormal = System.Drawing.Color.MediumBlue;
		this.lclPages.ColorText = System.Drawing.Color.Black;
		this.lclPages.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Underline);
		this.lclPages.FontText = new System.Drawing.Font("Microsoft Sans Serif", 9F);
		this.lclPages.HSpace = 5;
		this.lclPages.Location = new System.Drawing.Point(64, 32);
		this.lclPages.Name = "lclPages";
		this.lclPages.Size = new System.Drawing.Size(480, 16);
		this.lclPages.TabIndex = 1;
		// 
		// thumbnailControl1
		// 
		this.thumbnailControl1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
		this.thumbnailControl1.AutoScroll = true;
		this.thumbnailControl1.AutoScrollMinSize = new System.Drawing.Size(1, 15);
		this.thumbnailControl1.BackColor = System.Drawing.SystemColors.Control;
		this.thumbnailControl1.Location = new System.Drawing.Point(8, 92);
		this.thumbnailControl1.Name = "thumbnailControl1";
		this.thumbnailControl1.Size = new System.Drawing.Size(608, 132);
		this.thumbnailControl1.TabIndex = 2;
		// 
		// lblDate
		// 
		this.lblDate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.lblDate.Location = new System.Drawing.Point(16, 32);
		this.lblDate.Name = "lblDate";
		this.lblDate.Size = new System.Drawing.Size(40, 16);
		this.lblDate.TabIndex = 3;
		this.lblDate.Text = "Date:";
		this.lblDate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// lblPage
		// 
		this.lblPage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.lblPage.Location = new System.Drawing.Point(16, 4);
		this.lblPage.Name = "lblPage";
		this.lblPage.Size = new System.Drawing.Size(48, 23);
		this.lblPage.TabIndex = 4;
		this.lblPage.Text = "Pages:";
		this.lblPage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
		// 
		// tbMenu
		// 
		this.tbMenu.Location = new System.Drawing.Point(176, 60);
		this.tbMenu.Name = "tbMenu";
		this.tbMenu.Size = new System.Drawing.Size(530, 36);
		this.tbMenu.TabIndex = 7;
		// 
		// navbar
		// 
		this.navbar.Location = new System.Drawing.Point(16, 60);
		this.navbar.Name = "navbar";
		this.navbar.Size = new System.Drawing.Size(156, 24);
		this.navbar.TabIndex = 8;
		// 
		// ThumbnailPanel
		// 
		this.Controls.Add(this.navbar);
		this.Controls.Add(this.lclPages);
		this.Controls.Add(this.lclDates);
		this.Controls.Add(this.lblDate);
		this.Controls.Add(this.lblPage);
		this.Controls.Add(this.thumbnailControl1);
		this.Controls.Add(this.tbMenu);
		this.Name = "ThumbnailPanel";
		this.Size = new System.Drawing.Size(624, 232);
		this.Load += new System.EventHandler(this.OnPanelLoad);
		this.ResumeLayout(false);

	}
	#endregion
 
    /// Next / Previous Button handler

	private void OnPreviousClicked(object a, EventArgs b)
	{
		if (curPage > 1)
		{
			OnChangePage(curPage - 1);
		}
		FocusThumbnailPanel();
	}

	private void OnNextClicked(object a, EventArgs b)
	{
		// No upper bound check here; SetupPages enables Next only while curPage is below numPages.
		OnChangePage(curPage + 1);
		FocusThumbnailPanel();
	}

	public void TabSelected()
	{
		FocusThumbnailPanel();
	}

	public void AddThumbnails(List<Thumbnail> thumbnails)
	{
		// Appends one batch and repaints at once.
		thumbnailControl1.AddThumbnails(thumbnails);
		thumbnailControl1.Refresh();
	}

	public Control GetControl()
	{
		return this;
	}

	private void OnPanelLoad(object a, EventArgs b)
	{
		using (Graphics g = CreateGraphics())
		{
			WinUtil.FixLayout(g, new object[]{lblPage, 5, lclDates});
			WinUtil.FixLayout(g, new object[]{lblDate, 5, lclPages});
			// Lines both link lists up at the rightmost of their two left edges, so dates and
			// pages start in the same column.
			lclPages.Left = lclDates.Left = Math.Max(lclDates.Left, lclPages.Left);
			WinUtil.FixLayout(g, new object[]{navbar, tbMenu});
		}
	}

	private void OnLoadStartMain()
	{
		CancelThreads();
	}

	private void OnLoadEndMain()
	{
		AddDatesList(overviews);
		LoadThumbnails();
	}
}

}
