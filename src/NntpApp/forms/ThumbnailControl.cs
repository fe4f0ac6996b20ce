/*
 * Shows a scrollable, self-painted grid of newsgroup image thumbnails with click, drag and
 * keyboard selection, hover tooltips and a context menu of article commands. Callers set or add
 * thumbnail lists, and the add paths deduplicate them by file ID. UpdateLayout then places each
 * item into wrapped rows and stores its rectangles in a per-thumbnail ThumbElem, which also caches
 * the decoded image. Painting, hit testing and range selection all read those rectangles, so a
 * change to the list, the width or the size-info setting needs UpdateLayout before the next paint.
 * Selection lives in selectedThumbnails, with the hovered thumbnail standing in when nothing is
 * selected, and ArticleCommandsImpl turns either into articles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.thumbnail;
using NntpApp.nntp.server;
using NntpApp.util;
using System.IO;

namespace NntpApp.forms
{
   public class ThumbnailControl : BaseSelfPaintingScrollWindow
   {

      private static XResource res = new XResource("ThumbnailControl");

      /// <summary>
      /// Selected items are filled with a two-part vertical gradient between these two colours.
      /// </summary>
      public static readonly Color ColorSelected = Color.FromArgb(255, 240, 140);
      public static readonly Color ColorSelected2 = Color.FromArgb(255, 250, 190);
      /// <summary>
      /// Gradient colours for the placeholder box drawn while a thumbnail has no decodable image.
      /// </summary>
      public static readonly Color ColorFrame = Color.FromArgb(235, 235, 235);
      public static readonly Color ColorFrame2 = Color.FromArgb(230, 230, 230);

      /// <summary>
      /// The current display order; add methods replace this reference with a new list instead of
      /// mutating it.
      /// </summary>
      private List<Thumbnail> thumbnails = new List<Thumbnail>();
      private Set<Thumbnail> selectedThumbnails = new Set<Thumbnail>();

      /// <summary>
      /// Per-thumbnail layout rectangles and decoded image, created on demand by GetElem and
      /// emptied by ClearCache.
      /// </summary>
      private Map<Thumbnail, ThumbElem> thumbImages = new Map<Thumbnail, ThumbElem>();

      /// <summary>
      /// Last mouse position in client coordinates, used by click and double-click handlers whose
      /// event arguments carry no position.
      /// </summary>
      private int lastMouseX = 0;
      private int lastMouseY = 0;

      /// <summary>
      /// Position at which the current tooltip was set; moving more than 10 pixels away from it
      /// drops the tooltip.
      /// </summary>
      private int tooltipMouseX = 0;
      private int tooltipMouseY = 0;

      private bool showSizeInfo = false;

      /// <summary>
      /// Time of the last context-menu close (or left press); a left press within 250 ms of it is
      /// ignored.
      /// </summary>
      private DateTime lastContextMenuClosed = DateTime.Now;

      /// <summary>
      /// Thumbnail under the cursor at the left press that began a drag, or null when no range drag
      /// is active.
      /// </summary>
      private Thumbnail mouseDragStart = null;
      private bool rangeSelect = true;    // if range selection, whether set to select or unselect items

      private Thumbnail mouseOverThumb = null;
      /// <summary>
      /// Thumbnail currently under the mouse; it gets a blue frame and is used as the selection
      /// when nothing is selected.
      /// </summary>
      private Thumbnail frameThumbnail = null;

      public delegate void ThumbnailClickedHandler(Thumbnail thumb);
      public event ThumbnailClickedHandler ThumbnailDoubleClicked = null;
      public event ThumbnailClickedHandler ThumbnailClicked = null;
      public event EventHandler<EventArgs> ImagesCleared;

      public List<Thumbnail> Thumbnails { get { return thumbnails; } }
      public Set<Thumbnail> SelectedThumbnails { get { return selectedThumbnails; } }
      public bool RangeSelect { get { return rangeSelect; } }
      public Thumbnail MouseOverThumb { get { return mouseOverThumb; } }
      public Thumbnail FrameThumbnail { get { return frameThumbnail; } }
      public bool ShowSizeInfo { get { return showSizeInfo; } }

      public ArticleCommandsImpl ArticleCommands;

      private StatusChangedHandler statusEventHandler;

      private ConfigChangedHandler configChangedHandler;

      /// <summary>
      /// Builds the designer parts, turns on double-buffered user painting, and subscribes to the
      /// static application events. The handlers are kept in fields so that Dispose can remove the
      /// same delegate instances.
      /// </summary>
      public ThumbnailControl()
      {
         InitializeComponent();

         SetStyle(ControlStyles.DoubleBuffer, true);
         SetStyle(ControlStyles.UserPaint, true);
         SetStyle(ControlStyles.AllPaintingInWmPaint, true);

         ArticleCommands = new ArticleCommandsImpl(this);

         ThumbnailDoubleClicked += Thumbnail_DoubleClicked;

         statusEventHandler = new StatusChangedHandler(OnStatusChanged);
         AppEvents.StatusChanged += statusEventHandler;

         // The size-info flag changes each tile's text height in UpdateLayout, so it is read
         // before any layout runs.
         showSizeInfo = AppConfig.Instance.GetShowThumbnailSizeInfo();
         configChangedHandler = new ConfigChangedHandler(OnConfigChanged);
         AppEvents.ConfigChanged += configChangedHandler;

         WinUtil.Translate(res, miGetHeader, "MiGetHeader");
         WinUtil.Translate(res, miDownloadThumbnail, "MiDownloadThumbnail");
         WinUtil.Translate(res, miOpenThread, "MiOpenThread");
         WinUtil.Translate(res, miOpenNewsgroup, "MiOpenNewsgroup");
         WinUtil.Translate(res, miSelectAll, "MiSelectAll");
         WinUtil.Translate(res, miDeselectAll, "MiDeselectAll");
         WinUtil.Translate(res, miDeleteThumbnail, "MiDeleteThumbnail");
         WinUtil.Translate(res, miSlideShow, "MiSlideShow");


         miGetHeader.Image = Images.Download;
         miSlideShow.Image = Images.ImageSlideshow;
         miOpenThread.Image = Images.Folder;
         miOpenNewsgroup.Image = Images.Scroll;
         miSelectAll.Image = Images.SelectAll;
         miDeselectAll.Image = Images.Delete;
         miDeleteThumbnail.Image = Images.DocumentDelete;
         miDownloadThumbnail.Image = Images.Text;



         WinUtil.InitColors(this);

      }

      /// <summary>
      /// Replaces the whole list. It disposes every cached image, tells listeners the images were
      /// cleared, scrolls to the top and drops the selection. The caller's list is used as is,
      /// without a copy or deduplication. The hovered thumbnail is not reset here; ClearThumbnails
      /// does that.
      /// </summary>
      public void SetThumbnails(List<Thumbnail> thumbnails)
      {
         ClearCache();

         if (ImagesCleared != null)
            ImagesCleared(this, new EventArgs());

         this.thumbnails = thumbnails;
         this.AutoScrollPosition = new Point(0, 0);

         selectedThumbnails.Clear();
         UpdateLayout();
         Invalidate();
      }

      /// <summary>
      /// Copies the list, appends and swaps the reference under a lock, so a paint or hit-test loop
      /// over the old list is never changed mid-enumeration. The layout is recomputed, but no
      /// repaint is requested here.
      /// </summary>
      public void AddThumbnail(Thumbnail thumbnail)
      {
         lock (this)
         {
            List<Thumbnail> tmpthumbnails = new List<Thumbnail>(thumbnails);
            tmpthumbnails.Add(thumbnail);
            this.thumbnails = RemoveDuplicates(tmpthumbnails);
         }

         UpdateLayout();
      }

      public void AddThumbnails(List<Thumbnail> newThumbnails)
      {
         lock (this)
         {
            List<Thumbnail> tmpthumbnails = new List<Thumbnail>(thumbnails);
            tmpthumbnails.AddRange(newThumbnails);
            this.thumbnails = RemoveDuplicates(tmpthumbnails);
         }

         UpdateLayout();
      }

      /// <summary>
      /// Keeps one thumbnail per FileID, the one with the longest Content (the earlier one on
      /// ties), placed at the position where that FileID first appears. Example: A(id 7, 100
      /// bytes), B(id 9), C(id 7, 300 bytes) gives [C, B]. The cached image of any thumbnail that
      /// is not kept is disposed.
      /// </summary>
      private List<Thumbnail> RemoveDuplicates(List<Thumbnail> thumbnails)
      {

         Map<long, Thumbnail> map = new Map<long, Thumbnail>();
         foreach (Thumbnail t in thumbnails)
         {
            // The code treats a null from the map indexer as a missing key.
            Thumbnail prev = map[t.FileID];
            if (prev == null || SafeLength(t) > SafeLength(prev))
            {
               map[t.FileID] = t;
            }
         }

         List<Thumbnail> ret = new List<Thumbnail>();
         foreach (Thumbnail t in thumbnails)
         {
            Thumbnail actual = map[t.FileID];
            if (actual != null)
            {
               // Removing the key means later entries with the same FileID see null and are
               // neither added again nor kept.
               map.Remove(t.FileID);
               ret.Add(actual);
            }

            if (actual == null || t != actual)
            {
               ThumbElem elem = GetElem(t);
               if (elem != null && elem.Image != null)
               {
                  try
                  {
                     elem.Image.Dispose();
                  }
                  catch (Exception) { }
                  elem.Image = null;
               }
            }
         }

         return ret;
      }

      /// <summary>
      /// Null thumbnails and thumbnails without content count as length 0, so any thumbnail with
      /// content wins over them.
      /// </summary>
      private int SafeLength(Thumbnail a)
      {
         if (a == null || a.Content == null)
         {
            return 0;
         }
         return a.Content.Length;
      }

      public void ClearThumbnails()
      {
         SetThumbnails(new List<Thumbnail>());
         frameThumbnail = null;
      }

      /// <summary>
      /// Removes thumbnails whose article is one of the given files, compared by reference. The
      /// selection is cleared because it may refer to removed items.
      /// </summary>
      public void RemoveFiles(List<ServerArticle> files)
      {
         List<Thumbnail> newList = new List<Thumbnail>();
         foreach (Thumbnail t in thumbnails)
         {
            bool found = false;
            foreach (Article f in files)
            {
               if (f == t.GetArticle())
               {
                  found = true;
               }
            }
            if (!found)
            {
               newList.Add(t);
            }
         }
         thumbnails = newList;
         this.selectedThumbnails.Clear();
         Invalidate();
      }

      /// <summary>
      /// With an empty selection the hovered thumbnail alone counts as selected, so menu commands
      /// still act on the item under the mouse.
      /// </summary>
      public List<Thumbnail> GetSelectedThumbnails()
      {
         if(selectedThumbnails.Count == 0 && frameThumbnail != null) {
            List<Thumbnail> ret2 = new List<Thumbnail>();
            ret2.Add(frameThumbnail);
            return ret2;
         }
         return new List<Thumbnail>(selectedThumbnails.GetEntries());
      }

      /// <summary>
      /// Unlike GetSelectedThumbnails, this prefers the hovered thumbnail even when other items are
      /// selected.
      /// </summary>
      public Thumbnail GetSelectedThumbnail()
      {
         if(frameThumbnail != null) {
            return frameThumbnail;
         }

         List<Thumbnail> list = GetSelectedThumbnails();
         return list.Count > 0 ? list[0] : null;
      }

      public List<Thumbnail> GetAllThumbnails()
      {
         return new List<Thumbnail>(thumbnails);
      }

      public void SetSelectedThumbnails(List<Thumbnail> selected)
      {
         selectedThumbnails.Clear();
         selectedThumbnails.AddAll(selected);
         Invalidate();
      }

      /// <summary>
      /// Flows the thumbnails left to right into rows. Each row is stretched to fill the width, its
      /// items are bottom-aligned and its hit areas are widened. Example: width 640 gives posXend
      /// 635; tiles 150 wide start at 5, 160, 315 and 470; the fifth would start at 625 and
      /// overflow, so the row wraps with 10 pixels left over.
      /// </summary>
      private void UpdateLayout()
      {
         int PAD_X = 5;
         int PAD_Y = 7;
         // Room for the filename line, plus a second line when size info is shown.
         int TEXT_HEIGHT = 15 + (!showSizeInfo ? 0 : 15);
         int posXbegin = 5;
         int posXend = this.ClientRectangle.Width - 5;
         int posX = posXbegin;
         int posY = 5;
         int maxY = 0;

         List<Thumbnail> currentLine = new List<Thumbnail>();

         foreach (Thumbnail thumb in thumbnails)
         {
            ThumbElem elem = GetElem(thumb);
            int w = thumb.DisplayWidth;
            int h = thumb.DisplayHeight + TEXT_HEIGHT;
            // The check runs before the item is added, so even a first item wider than the control
            // goes through the wrap branch. With an empty row this only moves posY down by PAD_Y.
            if (posX + w > posXend)
            {
               StretchLine(currentLine, maxY, posXend - posX);
               UpdateOuterAreas(currentLine, maxY, posY);
               // The last tile of a full row takes its hit area out to the right edge, so clicks
               // in the leftover gap still hit it.
               if (currentLine.Count >= 1)
               {
                  Thumbnail t = (Thumbnail)currentLine[currentLine.Count - 1];
                  ThumbElem e = GetElem(t);
                  int stretch = posXend - e.OuterArea.Left;
                  e.OuterArea.Width = stretch;
               }
               currentLine.Clear();
               posX = posXbegin;
               posY += maxY + PAD_Y;
               maxY = 0;
            }

            currentLine.Add(thumb);
            elem.Area = new Rectangle(posX, posY, w, h);
            posX += w + PAD_X;
            maxY = Math.Max(maxY, h);
         }

         // The final row gets no spare-width spread (width 0), but it is still bottom-aligned and
         // gets hit areas. Its last tile is not widened to the edge.
         if (currentLine.Count > 0)
         {
            StretchLine(currentLine, maxY, 0);
            UpdateOuterAreas(currentLine, maxY, posY);
         }

         // The scroll height covers the last row plus a 10 pixel margin; the width of 1 keeps
         // horizontal scrolling off.
         int minY = posY + maxY + 10;
         this.AutoScrollMinSize = new Size(1, minY);

      }

      /// <summary>
      /// Builds each tile's OuterArea, used for the selection background and wider hit coverage. It
      /// runs from the previous tile's right edge to this tile's right edge plus half its gap plus
      /// 3, so neighbouring outer areas touch without gaps. The height is the row height plus 5
      /// pixels above and below.
      /// </summary>
      private void UpdateOuterAreas(List<Thumbnail> thumbs, int maxY, int top)
      {
         int lastPos = 0;
         foreach (Thumbnail t in thumbs)
         {
            ThumbElem elem = GetElem(t);
            int right = elem.Area.Right + elem.DeltaX / 2 + 3;
            elem.OuterArea = new Rectangle(lastPos, top - 5, right - lastPos, maxY + 10);
            lastPos = right;
         }
      }

      /// <summary>
      /// Spreads the spare width evenly over the gaps and aligns each tile to the tallest one.
      /// Example: 10 spare pixels over 4 tiles gives stepX 3.33, so the x offsets are 0, 3, 6 and
      /// 10 after truncation, and every DeltaX is 3. A single tile gets no step and stays where it
      /// is.
      /// </summary>
      private void StretchLine(List<Thumbnail> thumbs, int maxY, int width)
      {
         double stepX = 0;
         if (thumbs.Count >= 2)
         {
            stepX = (double)width / ((double)thumbs.Count - 1);
         }
         double addX = 0;
         foreach (Thumbnail t in thumbs)
         {
            ThumbElem e = GetElem(t);
            int deltaY = maxY - e.Area.Height;
            e.Area = new Rectangle(e.Area.X + (int)addX, e.Area.Y + deltaY, e.Area.Width, e.Area.Height);
            addX += stepX;
            e.DeltaX = (int)stepX;
         }
      }


      /// <summary>
      /// Status events can arrive from any thread, so the repaint is handed to the control's thread
      /// without waiting.
      /// </summary>
      private void OnStatusChanged()
      {
         ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(OnStatusChangedMain));
      }

      /// <summary>
      /// Disposes every cached bitmap before dropping the map. A failure is logged, and the map may
      /// then keep its entries.
      /// </summary>
      private void ClearCache()
      {
         try
         {
            foreach (ThumbElem elem in thumbImages.Values)
            {
               if (elem.Image != null)
               {
                  elem.Image.Dispose();
               }
            }
            thumbImages.Clear();
         }
         catch (Exception ex)
         {
            AppLog.Log(ex);
         }
      }

      /// <summary>
      /// Unsubscribing from the static events here lets the application events stop reaching this
      /// control after it is disposed.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            if (statusEventHandler != null)
            {
               AppEvents.StatusChanged -= statusEventHandler;
            }
            if (configChangedHandler != null)
            {
               AppEvents.ConfigChanged -= configChangedHandler;
            }
            ClearCache();
            if (components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code
      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;


      /// <summary>
      /// The designer sets 1.5 second show and reshow delays and a 15 second display time on this
      /// tooltip.
      /// </summary>
      private ToolTip ttDetail;
      private ContextMenuStrip cmThumbnail;
      private ToolStripMenuItem miGetHeader;
      private ToolStripMenuItem miSlideShow;
      public ToolStripMenuItem miOpenThread;
      public ToolStripMenuItem miOpenNewsgroup;
      private ToolStripMenuItem miSelectAll;
      private ToolStripMenuItem miDeselectAll;
      private ToolStripMenuItem miDeleteThumbnail;
      private ToolStripMenuItem miDownloadThumbnail;
      private ToolStripSeparator toolStripSeparator1;
      private ToolStripSeparator toolStripSeparator2;

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.components = new System.ComponentModel.Container();
         this.ttDetail = new System.Windows.Forms.ToolTip(this.components);
         this.cmThumbnail = new System.Windows.Forms.ContextMenuStrip(this.components);
         this.miGetHeader = new System.Windows.Forms.ToolStripMenuItem();
         this.miSlideShow = new System.Windows.Forms.ToolStripMenuItem();
         this.miOpenThread = new System.Windows.Forms.ToolStripMenuItem();
         this.miOpenNewsgroup = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
         this.miSelectAll = new System.Windows.Forms.ToolStripMenuItem();
         this.miDeselectAll = new System.Windows.Forms.ToolStripMenuItem();
         this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
         this.miDeleteThumbnail = new System.Windows.Forms.ToolStripMenuItem();
         this.miDownloadThumbnail = new System.Windows.Forms.ToolStripMenuItem();
         this.cmThumbnail.SuspendLayout();
         this.SuspendLayout();
         // 
         // ttDetail
         // 
         this.ttDetail.AutomaticDelay = 1500;
         this.ttDetail.AutoPopDelay = 15000;
         this.ttDetail.InitialDelay = 1500;
         this.ttDetail.ReshowDelay = 1500;
         // 
         // cmThumbnail
         // 
         this.cmThumbnail.Items.AddRange(new ToolStripItem[] {
            this.miGetHeader,
            this.miSlideShow,
            this.miOpenThread,
            this.miOpenNewsgroup,
            this.toolStripSeparator1,
            this.miSelectAll,
            this.miDeselectAll,
            this.toolStripSeparator2,
            this.miDeleteThumbnail,
            this.miDownloadThumbnail});
         this.cmThumbnail.Name = "cmThumbnail";
         this.cmThumbnail.RenderMode = ToolStripRenderMode.System;
         this.cmThumbnail.Size = new System.Drawing.Size(179, 214);
         this.cmThumbnail.Opened += new System.EventHandler(this.cmThumbnail_Opened);
         this.cmThumbnail.Opening += new System.ComponentModel.CancelEventHandler(this.cmThumbnail_Popup);
         this.cmThumbnail.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.cmThumbnail_Closing);
         // 
         // miGetHeader
         // 
         this.miGetHeader.Name = "miGetHeader";
         this.miGetHeader.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D));
         this.miGetHeader.Size = new System.Drawing.Size(178, 22);
         this.miGetHeader.Text = "&Header en File Info";
         this.miGetHeader.Click += new System.EventHandler(this.miGetHeader_Click);
         // 
         // miSlideShow
         // 
         this.miSlideShow.Name = "miSlideShow";
         this.miSlideShow.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S));
         this.miSlideShow.Size = new System.Drawing.Size(178, 22);
         this.miSlideShow.Text = "&SlideShow";
         this.miSlideShow.Click += new System.EventHandler(this.miSlideShow_Click);
         // 
         // miOpenThread
         // 
         this.miOpenThread.Name = "miOpenThread";
         this.miOpenThread.Size = new System.Drawing.Size(178, 22);
         this.miOpenThread.Text = "Gehele Dra&d Bekijken";
         this.miOpenThread.Click += new System.EventHandler(this.miOpenThread_Click);
         // 
         // miOpenNewsgroup
         // 
         this.miOpenNewsgroup.Name = "miOpenNewsgroup";
         this.miOpenNewsgroup.Size = new System.Drawing.Size(178, 22);
         this.miOpenNewsgroup.Text = "Newsgroup Openen";
         this.miOpenNewsgroup.Click += new System.EventHandler(this.miOpenNewsgroup_Click);
         // 
         // toolStripSeparator1
         // 
         this.toolStripSeparator1.Name = "toolStripSeparator1";
         this.toolStripSeparator1.Size = new System.Drawing.Size(175, 6);
         // 
         // miSelectAll
         // 
         this.miSelectAll.Name = "miSelectAll";
         this.miSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A));
         this.miSelectAll.Size = new System.Drawing.Size(178, 22);
         this.miSelectAll.Text = "Alles Selecteren";
         this.miSelectAll.Click += new System.EventHandler(this.miSelectAll_Click);
         // 
         // miDeselectAll
         // 
         this.miDeselectAll.Name = "miDeselectAll";
         this.miDeselectAll.Size = new System.Drawing.Size(178, 22);
         this.miDeselectAll.Text = "Selectie Ongedaan Maken";
         this.miDeselectAll.Click += new System.EventHandler(this.miDeselectAll_Click);
         // 
         // toolStripSeparator2
         // 
         this.toolStripSeparator2.Name = "toolStripSeparator2";
         this.toolStripSeparator2.Size = new System.Drawing.Size(175, 6);
         // 
         // miDeleteThumbnail
         // 
         this.miDeleteThumbnail.Name = "miDeleteThumbnail";
         this.miDeleteThumbnail.Size = new System.Drawing.Size(178, 22);
         this.miDeleteThumbnail.Text = "Wis Uit Mijn Lijst";
         this.miDeleteThumbnail.Click += new System.EventHandler(this.miDeleteThumbnail_Click);
         // 
         // miDownloadThumbnail
         // 
         this.miDownloadThumbnail.Name = "miDownloadThumbnail";
         this.miDownloadThumbnail.Size = new System.Drawing.Size(178, 22);
         this.miDownloadThumbnail.Text = "Header In De Map Staan";
         this.miDownloadThumbnail.Click += new System.EventHandler(this.miDownloadThumbnail_Click);
         // 
         // ThumbnailControl
         // 
         this.AutoScroll = true;
         this.ContextMenuStrip = this.cmThumbnail;
         this.Name = "ThumbnailControl";
         this.Size = new System.Drawing.Size(640, 312);
         this.Load += new System.EventHandler(this.ThumbnailControl_Load);
         this.Paint += new System.Windows.Forms.PaintEventHandler(this.ThumbnailControl_Paint);
         this.DoubleClick += new System.EventHandler(this.ThumbnailControl_DoubleClick);
         this.Click += new System.EventHandler(this.ThumbnailControl_Click);
         this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ThumbnailControl_MouseMove);
         this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ThumbnailControl_MouseDown);
         this.Resize += new System.EventHandler(this.ThumbnailControl_Resize);
         this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ThumbnailControl_MouseUp);
         this.MouseEnter += new System.EventHandler(this.ThumbnailControl_MouseEnter);
         this.MouseLeave += new System.EventHandler(this.ThumbnailControl_MouseLeave);
         this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ThumbnailControl_KeyDown);
         this.cmThumbnail.ResumeLayout(false);
         this.ResumeLayout(false);

      }
      #endregion
      /// <summary>
      /// Draws every tile that overlaps the visible height. Each tile gets its selection background
      /// or frame, the image or a placeholder, a 16 pixel status icon, the shortened filename and
      /// an optional size line. A failure while drawing one tile is logged and the remaining tiles
      /// are still drawn.
      /// </summary>
      private void ThumbnailControl_Paint(object sender, PaintEventArgs e)
      {
         try
         {
            // Any repaint drops the tooltip. MouseMove calls Refresh before ShowTooltip, so the
            // tooltip is set again after a repaint caused by hovering.
            RemoveTooltip();

            // AutoScrollPosition is negative when scrolled, so adding it turns layout coordinates
            // into client coordinates.
            int scrollX = this.AutoScrollPosition.X;
            int scrollY = this.AutoScrollPosition.Y;
            int visMinY = 0;
            int visMaxY = this.Height;

            Graphics g = e.Graphics;

            List<Thumbnail> mouseSelection = GetRangeSelection();

            foreach (Thumbnail thumb in thumbnails)
            {
               try
               {
                  ThumbElem elem = GetElem(thumb);
                  // The image is fetched before the visibility test, so the first paint decodes
                  // and caches the images of all tiles, including off-screen ones.
                  Image image = GetImage(thumb, elem);

                  // Only actually draw areas that are within the visible range
                  if (elem.Area.Bottom + scrollY < visMinY || elem.Area.Top + scrollY > visMaxY)
                  {
                     continue;
                  }

                  int xPos = elem.Area.Left + scrollX;
                  int yPos = elem.Area.Top + scrollY;

                  bool isSelected = selectedThumbnails.Contains(thumb);
                  bool isMouseSelected = mouseSelection != null && mouseSelection.Contains(thumb);

                  // During a drag the whole range shows the pending outcome: selected when the
                  // drag selects, unselected when it deselects.
                  if (isMouseSelected)
                  {
                     isSelected = rangeSelect;
                  }

                  if (isSelected)
                  {
                     // The gradient runs lighter to darker down to 40 pixels above the bottom of
                     // the outer area, then back to lighter over those last 40 pixels.
                     int size = 40;
                     GraphicsUtil.DrawBarVerticalGradient(g, ColorSelected2, ColorSelected,
                                                 elem.OuterArea.Left + scrollX, elem.OuterArea.Top + scrollY,
                                                 elem.OuterArea.Left + scrollX + elem.OuterArea.Width,
                                                 elem.OuterArea.Top + scrollY + elem.OuterArea.Height - size);
                     GraphicsUtil.DrawBarVerticalGradient(g, ColorSelected, ColorSelected2,
                                                 elem.OuterArea.Left + scrollX, elem.OuterArea.Top + scrollY + elem.OuterArea.Height - size,
                                                 elem.OuterArea.Left + scrollX + elem.OuterArea.Width,
                                                 elem.OuterArea.Top + scrollY + elem.OuterArea.Height);
                  }
                  else if (isMouseSelected)
                  {
                     drawFrame(g, xPos, yPos, thumb, Pens.DarkRed);
                  }
                  else if (frameThumbnail == thumb)
                  {
                     drawFrame(g, xPos, yPos, thumb, Pens.DarkBlue);
                  }

                  if (image != null)
                  {
                     g.DrawImage(image, xPos, yPos, thumb.DisplayWidth, thumb.DisplayHeight);
                  }
                  else
                  {
                     GraphicsUtil.DrawBarVerticalGradient(g, ColorFrame, ColorFrame2,
                        xPos, yPos, xPos + thumb.DisplayWidth - 1, yPos + thumb.DisplayHeight - 1);
                  }
                  // The text row starts 3 pixels below the image; the status icon is centred in a
                  // 16x16 cell at its left.
                  yPos += thumb.DisplayHeight + 3;
                  Image statusImage = GetStatusImage(thumb);
                  int statusX = xPos + (16 - statusImage.Width) / 2;
                  int statusY = yPos + (16 - statusImage.Height) / 2;
                  g.DrawImage(statusImage, statusX, statusY);
                  xPos += 16;
                  string txt = FileNameUtil.GetFilenameWithoutExtension(thumb.FileName);
                  // 18 pixels are kept back for the icon cell and a small gap.
                  int txtWidth = elem.Area.Width - 18;
                  txt = GraphicsUtil.ShortenText(g, this.Font, txtWidth, txt, "...", true);

                  g.DrawString(txt, this.Font, System.Drawing.Brushes.Black,
                     xPos, yPos);

                  if (showSizeInfo)
                  {
                     int xPos2 = xPos;
                     string txt2 = thumb.OrigWidth + " * " + thumb.OrigHeight + " / " + (thumb.FileSize / 1024)
                        + " KB";
                     int textWidth = GraphicsUtil.MeasureString(g, this.Font, txt2);
                     // If the size line is too wide, it is shortened to 16 extra pixels and starts
                     // under the icon cell so that it can use that width.
                     if (textWidth > txtWidth)
                     {
                        txt2 = GraphicsUtil.ShortenText(g, this.Font, txtWidth + 16, txt2, "...", true);
                        xPos2 = xPos - 16;
                     }

                     g.DrawString(txt2, this.Font, System.Drawing.Brushes.Black,
                        xPos2, yPos + this.Font.Height);
                  }

               }
               catch (Exception ex)
               {
                  AppLog.Log(ex);
               }
            }
         }
         catch (Exception ex)
         {
            AppLog.Log(ex);
         }
      }

      private void drawFrame(Graphics g, int xPos, int yPos, Thumbnail thumb, Pen borderColor)
      {
         // The rectangle sits one pixel outside the image on every side.
         g.DrawRectangle(borderColor, xPos - 1, yPos - 1, thumb.DisplayWidth + 2 - 1, thumb.DisplayHeight + 2 - 1);
      }

      /// <summary>
      /// Get a status image
      /// </summary>
      public Image GetStatusImage(Thumbnail thumb)
      {
         // A requested, downloaded or incomplete article status takes precedence over the
         // selection checkmark; otherwise a plain dot is shown.
         ArticleStatus.Status state = ArticleStatus.Instance.Get(thumb.MessageID, false);
         if (state != null)
         {
            if (state.ArticleState == ViewState.ARTICLE_REQUESTED)
            {
               return Images.Requested2;
            }
            else if (state.ArticleState == ViewState.ARTICLE_DOWNLOADED)
            {
               return Images.Downloaded;
            }
            else if (state.ArticleState == ViewState.ARTICLE_INCOMPLETE)
            {
               return Images.Incomplete;
            }
         }

         if (selectedThumbnails.Contains(thumb))
         {
            return Images.Checked;
         }
         return Images.Dot;
      }

      /// <summary>
      /// Creates the element on first use, so callers never get null; a thumbnail that was never
      /// laid out has an empty area.
      /// </summary>
      public ThumbElem GetElem(Thumbnail thumb)
      {
         ThumbElem elem = thumbImages[thumb];
         if (elem == null)
         {
            thumbImages[thumb] = elem = new ThumbElem();
         }
         return elem;
      }

      /// <summary>
      /// Decodes Content once and caches the result. The decoded image is copied into a new Bitmap
      /// so the memory stream can be closed, because an image from Image.FromStream depends on its
      /// stream. Decode failures are logged and return null, so a placeholder is drawn. In that
      /// case nothing is cached and the decode is tried again on the next paint.
      /// </summary>
      public Image GetImage(Thumbnail thumb, ThumbElem elem)
      {
         if (elem.Image != null)
         {
            return elem.Image;
         }
         else
         {
            if (thumb.Content != null)
            {
               try
               {
                  MemoryStream stream = new MemoryStream(thumb.Content);
                  Image decoded = Image.FromStream(stream);
                  Image image = new Bitmap(decoded);
                  decoded.Dispose();
                  stream.Close();
                  elem.Image = image;
                  return image;
               }
               catch (Exception ex)
               {
                  AppLog.Log(ex);
                  return null;
               }
            }
         }
         return null;
      }

      private void ThumbnailControl_Resize(object sender, EventArgs e)
      {
         UpdateLayout();
         Invalidate();
      }

      /// <summary>
      /// The first layout needs the control's real width, which is known by the time Load is
      /// raised.
      /// </summary>
      private void ThumbnailControl_Load(object sender, EventArgs e)
      {
         UpdateLayout();
      }

      #region Mouse listener
      /// <summary>
      /// Records the position, may take focus, scrolls when the cursor is above or below the
      /// control, and updates the hovered thumbnail. The change of hover is repainted with Refresh
      /// so that the repaint happens before the tooltip is set.
      /// </summary>
      private void ThumbnailControl_MouseMove(object sender, MouseEventArgs e)
      {
         lastMouseX = e.X;
         lastMouseY = e.Y;
         // The mouse over the control takes keyboard focus only while ZalraDor has focus and
         // images are loaded, so focus is not taken from other windows.
         if (!this.Focused && ZalraDor.forms.ZalraDorForm.Instance.ContainsFocus && thumbImages.Count > 0)
         {
            this.Focus();
         }
         // Coordinates outside the control occur while a button is held and the mouse is captured.
         // Scrolling by the overshoot lets a drag selection extend past the visible rows.
         if (e.Y < 0) {
            Translate(e.Y);
        } 
         else if (e.Y > this.Height)
         {
            Translate(e.Y - this.Height);
         }

         Thumbnail thumb = GetThumbnailAtPos(e.X, e.Y);
         if (thumb != frameThumbnail)
         {
            frameThumbnail = thumb;
            Refresh();
         }

         ShowTooltip(thumb, e.X, e.Y);
      }

      /// <summary>
      /// The tooltip text is set once for each new hovered thumbnail. Moving more than 10 pixels on
      /// either axis removes it, and because that clears mouseOverThumb, the next move sets it
      /// again at the new spot.
      /// </summary>
      private void ShowTooltip(Thumbnail thumb, int mouseX, int mouseY)
      {
         if (thumb == null)
         {
            RemoveTooltip();
            return;
         }

         if (mouseOverThumb != thumb)
         {
            mouseOverThumb = thumb;
            string txt = GetTooltipText(thumb);
            ttDetail.SetToolTip(this, txt);
            tooltipMouseX = mouseX;
            tooltipMouseY = mouseY;
         }
         else
         {
            if (mouseOverThumb != null && (Math.Abs(mouseX - tooltipMouseX) > 10 || Math.Abs(mouseY - tooltipMouseY) > 10))
            {
               // mouse moved, remove old tooltip
               RemoveTooltip();
            }
         }
      }

      public void RemoveTooltip()
      {
         mouseOverThumb = null;
         ttDetail.RemoveAll();
         tooltipMouseX = 0;
         tooltipMouseY = 0;
      }

      private Thumbnail GetCurrentThumbnail()
      {
         return GetThumbnailAtPos(lastMouseX, lastMouseY);
      }

      /// <summary>
      /// Hit testing uses the inner Area, not OuterArea, after undoing the scroll offset. When
      /// areas overlap, the first match in list order wins.
      /// </summary>
      private Thumbnail GetThumbnailAtPos(int x, int y)
      {
         x -= this.AutoScrollPosition.X;
         y -= this.AutoScrollPosition.Y;

         foreach (Thumbnail thumb in thumbnails)
         {
            ThumbElem elem = GetElem(thumb);
            if (elem.Area.Contains(x, y))
            {
               return thumb;
            }
         }
         return null;
      }

      private Thumbnail GetClosestCurrentThumbnail()
      {
         return GetClosestThumbnailAtPos(lastMouseX, lastMouseY);
      }

      /// <summary>
      /// Returns the tile containing the point if one is found first. Otherwise it returns the tile
      /// whose centre is nearest, but only if the squared distance is below 100*100 (within 100
      /// pixels); else null. A drag that ends in a gap between tiles still finds an end tile this
      /// way.
      /// </summary>
      private Thumbnail GetClosestThumbnailAtPos(int x, int y)
      {
         x -= this.AutoScrollPosition.X;
         y -= this.AutoScrollPosition.Y;

         long bestDiff = 0;
         Thumbnail bestThumb = null;
         foreach (Thumbnail thumb in thumbnails)
         {
            ThumbElem elem = GetElem(thumb);
            if (elem.Area.Contains(x, y))
            {
               return thumb;
            }
            // (x-u)^2 + (y-v)^2
            long diffX = x - (elem.Area.Left + elem.Area.Right) / 2;
            long diffY = y - (elem.Area.Top + elem.Area.Bottom) / 2;
            long diff = diffX * diffX + diffY * diffY;
            if (bestThumb == null || diff < bestDiff)
            {
               bestThumb = thumb;
               bestDiff = diff;
            }
         }
         if (bestThumb != null && bestDiff < 100 * 100)
         {
            return bestThumb;
         }
         return null;
      }

      /// <summary>
      /// The tooltip text shows the title cut to 70 characters, then newsgroup, author, date and
      /// the original size with the file size in whole KB.
      /// </summary>
      private string GetTooltipText(Thumbnail a)
      {
         return res.GetString("TooltipHeader") +
           "\n\n" + StringUtil.Left(a.Title, 70) + "\n" +
           res["Filename"] + " " + a.Newsgroup + "\n" +
           res["Author"] + " " + a.Author + "\n" +
           res["Date"] + " " + NntpUtil.FormatDate(a.FileDate) + "\n\n" +
           res.GetStringFormat("Size", a.OrigWidth + " * " + a.OrigHeight + " / "
           + (a.FileSize / 1024) + " KB");
      }
      private void ThumbnailControl_DoubleClick(object sender, EventArgs e)
      {
         DoDoubleClick();
      }

      /// <summary>
      /// Uses the last recorded mouse position, so it acts on the tile under the cursor and does
      /// nothing over empty space.
      /// </summary>
      private void DoDoubleClick()
      {
         Thumbnail thumb = GetCurrentThumbnail();
         if (thumb != null && ThumbnailDoubleClicked != null)
         {
            ThumbnailDoubleClicked(thumb);
         }
      }


      private void ThumbnailControl_Click(object sender, EventArgs e)
      {
         RemoveTooltip();
      }

      /// <summary>
      /// Middle press ends any drag and acts as a double-click. Left press toggles the tile under
      /// the cursor and starts a drag. Any other button ends the drag.
      /// </summary>
      private void ThumbnailControl_MouseDown(object sender, MouseEventArgs e)
      {
         RemoveTooltip();
         if (e.Button == MouseButtons.Middle)
         {
            mouseDragStart = null;
            this.Invalidate();
            DoDoubleClick();
         }
         else if (e.Button == MouseButtons.Left)
         {
            // This skips the left press that closes the context menu. Because the timestamp is
            // also updated on each left press, a second left press within 250 ms of the previous
            // one is skipped as well.
            if ((DateTime.Now - lastContextMenuClosed).TotalMilliseconds < 250)
            {
               return;
            }
            lastContextMenuClosed = DateTime.Now;

            Thumbnail thumb = GetCurrentThumbnail();

            // A drag selects unless it starts on an already selected tile, in which case it
            // deselects.
            rangeSelect = true;

            if (thumb != null)
            {
               if (!selectedThumbnails.Contains(thumb))
               {
                  // Tiles whose article is already requested or downloaded cannot be selected by
                  // clicking.
                  ViewState state = thumb.GetArticle().GetState();
                  if (state != ViewState.ARTICLE_REQUESTED && state != ViewState.ARTICLE_DOWNLOADED)
                  {
                     selectedThumbnails.Add(thumb);
                     this.Invalidate();
                  }
               }
               else
               {
                  selectedThumbnails.Remove(thumb);
                  rangeSelect = false;
                  this.Invalidate();
               }
            }


            // A press on empty space stores null here, so no range drag follows.
            mouseDragStart = thumb;

            if (thumb != null && ThumbnailClicked != null)
            {
               ThumbnailClicked(thumb);
            }
         }
         else
         {
            mouseDragStart = null;
            this.Invalidate();
         }
      }

      /// <summary>
      /// Applies the drag range to the selection. Unlike a single click, this adds tiles without
      /// checking their article state.
      /// </summary>
      private void ThumbnailControl_MouseUp(object sender, MouseEventArgs e)
      {
         if (e.Button == MouseButtons.Left)
         {
            List<Thumbnail> mouseSelection = GetRangeSelection();
            if (mouseSelection != null)
            {
               if (rangeSelect)
               {
                  foreach (Thumbnail thumb in mouseSelection)
                  {
                     selectedThumbnails.Add(thumb);
                  }
               }
               else
               {
                  foreach (Thumbnail thumb in mouseSelection)
                  {
                     selectedThumbnails.Remove(thumb);
                  }
               }
               this.Invalidate();
            }
            mouseDragStart = null;
            this.Invalidate();
         }
      }

      #endregion

      /// <summary>
      /// Returns all tiles between the drag start and the tile nearest the cursor, both included,
      /// in list order, or null when there is no drag or both ends are the same tile. Example:
      /// start at index 5 and end at index 2 are swapped, giving GetRange(2, 4), which is indices 2
      /// to 5.
      /// </summary>
      public List<Thumbnail> GetRangeSelection()
      {
         if (mouseDragStart == null) {
            return null;
        }

         Thumbnail mouseDragEnd = GetClosestCurrentThumbnail();
         if (mouseDragEnd == null)
         {
            return null;
         }

         int index1 = thumbnails.IndexOf(mouseDragStart);
         int index2 = thumbnails.IndexOf(mouseDragEnd);
         if (index1 == -1 || index2 == -1 || index2 == index1)
         {
            return null;
         }
         if (index2 < index1)
         {
            int x = index1, y = index2;
            index1 = y; index2 = x;
         }

         List<Thumbnail> mouseSelection = new List<Thumbnail>(thumbnails.GetRange(index1, index2 - index1 + 1));
         return mouseSelection;
      }


      #region key listener
      /// <summary>
      /// Arrow keys are handled here because by default they go to focus navigation and never reach
      /// KeyDown.
      /// </summary>
      protected override bool ProcessDialogKey(Keys keyData)
      {
         if (keyData == Keys.Up)
         {
            Translate(-MoveY());
            return true;
        }
         else if (keyData == Keys.Down)
         {
            Translate(MoveY());
            return true;
         }
         return base.ProcessDialogKey(keyData);
      }

      private void ThumbnailControl_KeyDown(object sender, KeyEventArgs e)
      {
         RemoveTooltip();
         if (e.KeyCode == Keys.PageDown)
         {
            Translate(MockPageSize());
         }
         if (e.KeyCode == Keys.PageUp)
         {
            Translate(-MockPageSize());
         }
         if (e.KeyCode == Keys.Home)
         {
            ScrollToTop();
         }
         if (e.KeyCode == Keys.End)
         {
            ScrollToEnd();
         }
         // Any key pressed with Control held adds the hovered tile to the selection, with the same
         // article-state rule as a click.
         if ((Keys.Control & e.Modifiers) != 0)
         {
            addThumbToSelection(frameThumbnail);
         }
      }

      private void addThumbToSelection(Thumbnail thumb) {

         if (thumb != null)
         {
            ViewState state = thumb.GetArticle().GetState();
            if (state != ViewState.ARTICLE_REQUESTED && state != ViewState.ARTICLE_DOWNLOADED)
            {
               selectedThumbnails.Add(thumb);
               this.Invalidate();
            }
         }
      }
      /// <summary>
      /// Scrolls relative to the current offset; the getter's Y is negated because it reports the
      /// offset as a negative number. Example: scrolled 200 down with Translate(30) gives position
      /// (0, 230).
      /// </summary>
      private void Translate(int newPos)
      {
         this.AutoScrollPosition = new Point(0, -this.AutoScrollPosition.Y + newPos);

      }

      private void ScrollToTop()
      {
         this.AutoScrollPosition = new Point(0, 0);
      }

      /// <summary>
      /// Asks for the full content height; WinForms limits the position to the largest reachable
      /// scroll offset.
      /// </summary>
      private void ScrollToEnd()
      {
         this.AutoScrollPosition = new Point(0, this.AutoScrollMinSize.Height);
      }

      #endregion

      /// <summary>
      /// One eighth of a page per arrow key. Example: a height of 312 gives a page of 302 and an
      /// arrow step of 37.
      /// </summary>
      private int MoveY()
      {
         return MockPageSize() / 8;
      }

      /// <summary>
      /// The page is the control height minus 10, and never less than 15 even when the control is
      /// very small.
      /// </summary>
      private int MockPageSize()
      {
         return Math.Max(this.Height - 10, 15);
      }

      /// <summary>
      /// Leaving the control ends hover and any drag, and repaints only if either was active.
      /// </summary>
      private void ThumbnailControl_MouseLeave(object sender, EventArgs e)
      {
         if (mouseOverThumb != null || mouseDragStart != null)
         {
            mouseOverThumb = null;
            mouseDragStart = null;
            Refresh();
         }
         RemoveTooltip();
      }

      private void ThumbnailControl_MouseEnter(object sender, EventArgs e)
      {
         RemoveTooltip();
      }

      #region Context menu

      private void miDownloadThumbnail_Click(object sender, EventArgs e)
      {
         ArticleCommands.ViewHeader();
      }

      private void miGetHeader_Click(object sender, EventArgs e)
      {
         ArticleCommands.DownloadArticles(false);
      }

      private void miSlideShow_Click(object sender, EventArgs e)
      {
         ArticleCommands.Slideshow();
      }

      private void miOpenNewsgroup_Click(object sender, EventArgs e)
      {
         ArticleCommands.OpenNewsgroup();
      }

      private void miOpenThread_Click(object sender, EventArgs e)
      {
         ArticleCommands.OpenThumbnailThread();
      }

      private void miSelectAll_Click(object sender, EventArgs e)
      {
         ArticleCommands.SelectAll();
      }

      private void miDeselectAll_Click(object sender, EventArgs e)
      {
         ArticleCommands.SelectNone();
      }

      /// <summary>
      /// Does nothing when no articles are selected or the user does not confirm. Otherwise the
      /// deleted files are removed from the shown list, which also clears the selection.
      /// </summary>
      private void miDeleteThumbnail_Click(object sender, EventArgs e)
      {
         List<Article> list = ArticleCommands.GetArticles();
         if (list.Count == 0)
         {
            return;
         }
         if (!ConfirmDeleteThumbnailForm.Confirm(this))
         {
            return;
         }

         List<ServerArticle> files = ArticleCommands.DeleteFiles();
         RemoveFiles(files);
      }

      /// <summary>
      /// The tile is deselected before its article is opened.
      /// </summary>
      private void Thumbnail_DoubleClicked(Thumbnail thumb)
      {
         if (thumb == null)
         {
            return;
         }
         selectedThumbnails.Remove(thumb);
         ArticleCommands.OpenArticleNoFlatrate(thumb.GetArticle());
      }

      /// <summary>
      /// Adapts the thumbnail view to the shared ArticleCommands base: commands get their articles
      /// from the selected, hovered or shown thumbnails of the owning control.
      /// </summary>
      public class ArticleCommandsImpl : ArticleCommands
      {
         private ThumbnailControl ctl;

         public Garnefen Garnefen = null;

         public ArticleCommandsImpl(ThumbnailControl ctl)
         {
            this.ctl = ctl;
         }

         /// <summary>
         /// Follows GetSelectedThumbnails, so with no selection it returns the hovered tile's
         /// article; thumbnails without an article are dropped.
         /// </summary>
         public override List<Article> GetArticles()
         {
            return ToArticles(ctl.GetSelectedThumbnails());
         }

         public override Article GetArticle()
         {
            return ToArticle(ctl.GetSelectedThumbnail());
         }

         private Article ToArticle(Thumbnail t)
         {
            return t == null ? null : t.GetArticle();
         }

         private List<Article> ToArticles(List<Thumbnail> list)
         {
            List<Article> ret = new List<Article>();
            foreach (Thumbnail t in list)
            {
               Article art = ToArticle(t);
               if (art != null)
               {
                  ret.Add(art);
               }
            }
            return ret;
         }

         public override List<Article> GetAllArticles()
         {
            return ToArticles(ctl.GetAllThumbnails());
         }

         /// <summary>
         /// Without a set Garnefen, a placeholder group is built with empty title, newsgroup and
         /// message ID that holds every shown article.
         /// </summary>
         public override Garnefen GetThread()
         {
            if (Garnefen != null)
            {
               return Garnefen;
            }

            Garnefen ret = new Garnefen();
            ret.Title = "";
            ret.Newsgroup = "";
            ret.MessageID = "";
            ret.Articles = GetAllArticles();
            return ret;
         }

         /// <summary>
         /// Selects exactly the tiles whose article is in the given list; tiles with other articles
         /// become unselected.
         /// </summary>
         public override void SelectArticles(List<Article> articles)
         {
            Set<Article> set = new Set<Article>(articles);
            List<Thumbnail> selected = new List<Thumbnail>();
            foreach (Thumbnail t in ctl.GetAllThumbnails())
            {
               if (set.Contains(t.GetArticle()))
               {
                  selected.Add(t);
               }
            }
            ctl.SetSelectedThumbnails(selected);
            ctl.Refresh();
         }

         protected override void Refresh()
         {
            ctl.Refresh();
         }
      }
      #endregion

      /// <summary>
      /// Item visibility follows the selection when the menu opens, which includes the hovered tile
      /// when nothing is selected. Delete and the last item with its separator also need a
      /// configured account.
      /// </summary>
      private void cmThumbnail_Popup(object sender, CancelEventArgs e)
      {
         List<Thumbnail> selected = GetSelectedThumbnails();
         miGetHeader.Visible = selected.Count > 0;
         miOpenNewsgroup.Visible = selected.Count >= 1;
         miOpenThread.Visible = selected.Count >= 1;

         miSelectAll.Visible = true;
         miDeselectAll.Visible = true;
         miSlideShow.Visible = true;
         miDownloadThumbnail.Visible = AppConfig.Instance.IsAccountConfigured && selected.Count >= 1;
         miDeleteThumbnail.Visible = AppConfig.Instance.IsAccountConfigured && selected.Count >= 1;
         toolStripSeparator2.Visible = AppConfig.Instance.IsAccountConfigured && selected.Count >= 1;
      }

      /// <summary>
      /// The close time is stored so that the left press that closed the menu does not toggle a
      /// tile.
      /// </summary>
      private void cmThumbnail_Closing(object sender, ToolStripDropDownClosingEventArgs e)
      {
         mouseDragStart = null;
         lastContextMenuClosed = DateTime.Now;
      }

      /// <summary>
      /// A right press does not end a drag in progress, so it is ended here when the menu opens.
      /// </summary>
      private void cmThumbnail_Opened(object sender, EventArgs e)
      {
         mouseDragStart = null;
      }

      /// <summary>
      /// Only a change of the size-info flag matters, because it changes the text height and thus
      /// the whole layout. The flag is set right away, while the layout and repaint are queued for
      /// the main thread.
      /// </summary>
      private void OnConfigChanged()
      {
         bool newConfig = AppConfig.Instance.GetShowThumbnailSizeInfo();
         if (showSizeInfo != newConfig)
         {
            showSizeInfo = newConfig;
            if (!IsDisposed)
            {
               ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(OnConfigChangedMain));
            }
         }
      }

      private void OnStatusChangedMain()
      {
         this.Invalidate();
      }

      private void OnConfigChangedMain()
      {
         UpdateLayout();
         Refresh();
      }

   }
}
