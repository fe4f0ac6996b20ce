/*
 * Draws a strip of custom tabs along the control's bottom edge and switches which content control
 * is visible in a separate content area. AddTab parents each content control into the area given
 * to SetContentArea. SelectTab reads that area's size, so with no area set a selection fails
 * inside its catch and is only logged. SelectTab also keeps a most-recently-selected history,
 * which CloseTab uses to pick the tab to fall back to. Every paint recomputes tab bounds and
 * close-box rectangles, and the mouse handlers hit-test against those stored rectangles, so hover
 * and click detection reflect the last paint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.tracking;
using NntpApp.Properties;

namespace NntpApp.controls {
    public class XTabControl : TrackableUserControl, ICloneControlProperties {
        /// <summary>
        /// One tab's state. Bounds and BoundsCloseBox are rewritten on every paint. Dispose decides
        /// whether CloseTab disposes Content or only hides it. With AllowClose false, CloseTab
        /// returns at once and the close box never reports a hover.
        /// </summary>
        public class Tab {
            public String Name;
            public String Text;
            /// <summary>
            /// When set, this replaces the default ".." shortening in PaintTab; it gets the
            /// graphics, font, available pixel width and caption, and returns the text to draw.
            /// </summary>
            public TableShortenAlgorithm TextShortenAlgorithm = null;
            public Control Content = null;
            public Image Image = null;
            public Boolean Dispose = true;
            public Rectangle Bounds = Rectangle.Empty;
            public Rectangle BoundsCloseBox = Rectangle.Empty;
            public Boolean AllowClose = true;
        }

        /// <summary>
        /// List order is left-to-right drawing order; the first entry also gets a different offset
        /// when it is drawn selected.
        /// </summary>
        public IList<Tab> Tabs = new List<Tab>();
        /// <summary>
        /// Upper limit on a tab's width in pixels, so a few tabs stop at this width instead of
        /// sharing the whole strip.
        /// </summary>
        public int MaxWidthPerTab = 240;

        /// <summary>
        /// Tabs in order of selection, most recent last. SelectTab moves a tab to the end and
        /// CloseTab removes it, so the last entry is where a closed selected tab falls back to.
        /// </summary>
        private List<Tab> history = new List<Tab>();

        public XTabControl() {
            // The whole strip is repainted on every hover change, so double buffering keeps those
            // repaints from flickering.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            InitializeComponent();
        }

        public event EventHandler TabSelected;

        /// <summary>
        /// Loads the shared tab images once and trims the bottom pixel row from the background and
        /// tab-body images; the three close-box images stay untrimmed.
        /// </summary>
        static XTabControl() {
            imgSelLeft = Images.TabSelLeft;
            imgSelMiddle = Images.TabSelMiddle;
            imgSelRight = Images.TabSelRight;

            imgOverLeft = Images.TabOverLeft;
            imgOverMiddle = Images.TabOverMiddle;
            imgOverRight = Images.TabOverRight;

            imgLeft = Images.TabLeft;
            imgMiddle = Images.TabMiddle;
            imgRight = Images.TabRight;

            imgNormClose = Images.TabNormClose;
            imgOverClose = Images.TabOverClose;
            imgSelClose = Images.TabSelClose;

            imgBackground = Images.TabBackground;

            Crop(ref imgBackground);
            Crop(ref imgLeft);
            Crop(ref imgMiddle);
            Crop(ref imgRight);
            Crop(ref imgSelLeft);
            Crop(ref imgSelMiddle);
            Crop(ref imgSelRight);
            Crop(ref imgOverLeft);
            Crop(ref imgOverMiddle);
            Crop(ref imgOverRight);

        }

        public static readonly Image imgSelLeft;
        public static readonly Image imgSelMiddle;
        public static readonly Image imgSelRight;

        public static readonly Image imgOverLeft;
        public static readonly Image imgOverMiddle;
        public static readonly Image imgOverRight;

        public static readonly Image imgLeft;
        public static readonly Image imgMiddle;
        public static readonly Image imgRight;

        public static readonly Image imgNormClose;
        public static readonly Image imgOverClose;
        public static readonly Image imgSelClose;

        public static readonly Image imgBackground;

        /// <summary>
        /// Replaces the image with a copy one row shorter, e.g. 30 pixels high becomes 29, keeping
        /// its pixel format.
        /// </summary>
        private static void Crop(ref Image img) {
            img = (img as Bitmap).Clone(new Rectangle(0, 0, img.Width, img.Height - 1), img.PixelFormat);
        }

		public event TabsChangedHandler TabsChanged;

		/// <summary>
		/// After the generic property copy, dst (which must be an XTabControl) gets this control's
		/// current subscribers for both events, replacing any it had.
		/// </summary>
		public void CloneProperties(Control dst) {
            GraphicsUtil.CopyControlProperties(this, dst);

            XTabControl dstTabs = dst as XTabControl;
			dstTabs.TabsChanged = TabsChanged;
			dstTabs.TabSelected = TabSelected;
		}

        /// <summary>
        /// Set on every mouse-down except a plain left click on a tab body. Because the second
        /// press of a double-click comes right before DoubleClick, a double-click closes a tab only
        /// when that press was such a plain click.
        /// </summary>
        Boolean ignoreDoubleClick = false;

        public Tab SelectedTab = null;
        /// <summary>
        /// Hover state written by MouseMove and MouseLeave and read by PaintTab and MouseDown.
        /// </summary>
        public Tab MouseOverTab = null;
        public Boolean OverClose = false;
        private Control contentArea = null;

        public void SetContentArea(Control content) {
            this.contentArea = content;
        }

        public Control GetContentArea() {
            return this.contentArea;
        }

        public Tab AddTab(String name, String text, Control content) {
            Tab toRet = new Tab();
            toRet.Name = name;
            toRet.Text = text;
            toRet.Content = content;
            toRet.Content.BackColor = WinUtil.ColorOuterTabPage;
            Tabs.Add(toRet);

            // The content starts hidden, docked to fill the content area and named after the tab.
            // Exceptions here are swallowed, so the tab stays in Tabs and is returned even if
            // these steps fail.
            try {
                content.Visible = false;
                toRet.Content.Parent = GetContentArea();
                toRet.Content.Dock = DockStyle.Fill;
                toRet.Content.Name = toRet.Name;
                Invalidate();
                OnTabsChanged();
            } catch {
            }
            return toRet;
        }

        public void OnTabsChanged() {
            if (TabsChanged != null) { TabsChanged(); }
        }

        public void OnTabSelected() {
            if (TabSelected != null) { TabSelected(this, EventArgs.Empty); }
        }

        public Tab AddTabAndSelect(String name, String text, Control control) {
            Tab toRet = this.AddTab(name, text, control);
            this.SelectTab(toRet);

            return toRet;
        }

        /// <summary>
        /// Passing false keeps the content control alive after the tab is closed, so it is only
        /// hidden.
        /// </summary>
        public Tab AddTabAndSelect(String name, String text, Control control, Boolean dispose) {
            Tab toRet = this.AddTab(name, text, control);
            toRet.Dispose = dispose;
            this.SelectTab(toRet);

            return toRet;
        }

        /// <summary>
        /// The tab is found by its content control. An unknown panel is ignored; otherwise the
        /// strip repaints at once.
        /// </summary>
        public void SetTabTitle(Control panel, String title) {
            Tab found = FindTab(panel);
            if (found != null) {
                found.Text = title;
                this.Refresh();
            }
        }

        /// <summary>
        /// Calls for null, the already selected tab or a tab not in Tabs do nothing. The new
        /// content is sized and shown before the old one is hidden.
        /// </summary>
        public void SelectTab(Tab tab) {
            if (tab == null || tab == SelectedTab || !Tabs.Contains(tab)) {
                return;
            }

            try {
            	AppLog.Log("SelectTab " + tab.Text);
                tab.Content.Size = this.contentArea.Size;
                tab.Content.Visible = true;
                if (SelectedTab != null && SelectedTab.Content != null) {
                	try {
                    	(SelectedTab.Content).Hide();
                    } catch {}
                }
                SelectedTab = tab;
                // Content implementing TabSelectedListener is told before the control raises its
                // own TabSelected event.
                if (tab.Content is TabSelectedListener) {
                	((TabSelectedListener)tab.Content).TabSelected();
                }
                
                // Remove then Add moves the tab to the end of the history without creating
                // duplicates.
                history.Remove(tab);
                history.Add(tab);
                OnTabSelected();
                Invalidate();
            } catch (Exception e) {
                AppLog.Log(e);
            }
        }

        /// <summary>
        /// Order matters: the tab leaves the history first so the fallback can't pick it, and the
        /// fallback is selected while the closing tab is still in Tabs. Example: history [A, B, C]
        /// with C selected; closing C selects B and leaves [A, B]. Closing the last tab sets
        /// SelectedTab to null.
        /// </summary>
        public void CloseTab(Tab tab) {
            if (!tab.AllowClose) {
                return;
            }

            history.Remove(tab);

            if (SelectedTab == tab) {
                if (history.Count > 0) {
                    SelectTab(history[history.Count - 1]);
                } else {
                    SelectedTab = null;
                }
            }

            Tabs.Remove(tab);
            OnTabsChanged();
            Refresh();

            AppLog.Trace("tab", "CloseTab " + tab.ToString());
            // Either way the closed content is hidden and the new selection's content repaints;
            // only Dispose true also disposes it.
            if (tab.Dispose) {
                AppLog.Trace("tab", "hide and dispose.");
                tab.Content.Visible = false;
                if (SelectedTab != null && SelectedTab.Content != null) {
                	try { SelectedTab.Content.Refresh(); } catch {}
                }
                try { tab.Content.Dispose(); } catch {}
            } else {
                AppLog.Trace("tab", "hide only.");
                tab.Content.Visible = false;
                if (SelectedTab != null && SelectedTab.Content != null) {
                    try { SelectedTab.Content.Refresh(); } catch { }
                }
            }
        }

        /// <summary>
        /// Disposes the content of every tab still in Tabs, whatever its Dispose flag says. Tabs
        /// that were already closed are not touched here.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                foreach (Tab tab in Tabs) {
                    try { tab.Content.Dispose(); } catch { }
                }

                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;

        private void InitializeComponent() {
            this.Name = "XTabControl";
            this.Size = new System.Drawing.Size(672, 30);
            this.Resize += new System.EventHandler(this.XTabControl_Resize);
            this.Load += new System.EventHandler(this.XTabControl_Load);
            this.CursorChanged += new System.EventHandler(this.XTabControl_CursorChanged);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.XTabControl_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.XTabControl_Paint);
            this.DoubleClick += new System.EventHandler(this.XTabControl_DoubleClick);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.XTabControl_MouseMove);
            this.MouseLeave += new System.EventHandler(this.XTabControl_MouseLeave);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.XTabControl_MouseDown);

        }

        #endregion
        /// <summary>
        /// Unselected tabs are drawn first and the selected tab last, so its widened image overlaps
        /// its neighbours. Any drawing error is logged instead of thrown.
        /// </summary>
        public virtual void XTabControl_Paint(object sender, PaintEventArgs ea) {
            try {
                Graphics g = ea.Graphics;

                LayoutTabs();

                // The background ends one row above the bottom, leaving that row for the gray line
                // drawn last.
                PaintImageTiled(g, 0, this.Height - imgBackground.Height - 1, this.Width, imgBackground);

                foreach (Tab tab in Tabs) {
                    if (tab != SelectedTab) {
                        PaintTab(g, tab);
                    }
                }

                foreach (Tab tab in Tabs) {
                    if (tab == SelectedTab) {
                        PaintTab(g, tab);
                    }
                }

                g.DrawLine(Pens.Gray, 0, this.Height - 1, this.Width - 1, this.Height - 1);
            } catch (Exception e) {
                AppLog.Log("XTabControl.Paint", e);
            }
        }

        /// <summary>
        /// The state picks the image set and text colour, and selection wins over hover. The close
        /// box's hit rectangle is stored here for the mouse handlers.
        /// </summary>
        private void PaintTab(Graphics g, Tab tab) {
            Boolean selected = (SelectedTab == tab);
            Boolean over = !selected && (MouseOverTab == tab);

            Image left, right, middle;
            Color color;

            if (selected) {
                left = imgSelLeft;
                right = imgSelRight;
                middle = imgSelMiddle;
                color = System.Drawing.Color.FromArgb(0, 0, 0);
            } else if (over) {
                left = imgOverLeft;
                right = imgOverRight;
                middle = imgOverMiddle;
                color = System.Drawing.Color.FromArgb(0, 0, 50);
            } else {
                left = imgLeft;
                right = imgRight;
                middle = imgMiddle;
                color = System.Drawing.Color.FromArgb(102, 102, 102);
            }

            // The hover close image is used only when the pointer is over this tab's close box and
            // the tab may be closed.
            Image close = selected ? imgSelClose : imgNormClose;
            if (OverClose) {
                if (MouseOverTab == tab&& tab.AllowClose) {
                    close = imgOverClose;
                }
            }

            // Drawing starts one pixel above the layout bounds.
            Rectangle rect = new Rectangle(tab.Bounds.Left, tab.Bounds.Top - 1, tab.Bounds.Width, tab.Bounds.Height);

            // The selected tab grows to overlap its neighbours. Example: bounds left 100, width 80
            // give left 99, width 83. The first tab gives left 1, width 81 instead, so it doesn't
            // go past the control's left edge.
            if (selected) {
                int fudge = -1;
                if (Tabs.Count > 0 && tab == Tabs[0]) {
                    fudge = 1;
                }
                rect = new Rectangle(rect.Left + fudge, rect.Top, rect.Width + 2 - fudge, rect.Height);
            }

            // The left cap, the middle tiled between 3-pixel insets and the right cap are all
            // aligned to the bottom of the rectangle.
            g.DrawImage(left, rect.Left, rect.Bottom - left.Height, left.Width, left.Height);
            PaintImageTiled(g, rect.Left + 3, rect.Bottom - middle.Height, rect.Width - 6, middle);
            g.DrawImage(right, rect.Right - right.Width, rect.Bottom - right.Height, right.Width, right.Height);

            // The close image sits 20 pixels in from the tab's right edge and 10 below its top.
            // Its hit area grows 7 pixels on each side, so a 10x10 image gives a 24x24 target.
            int yClose = rect.Top + 10;
            int xClose = tab.Bounds.Right - 20;
            tab.BoundsCloseBox = new Rectangle(xClose, yClose, close.Width, close.Height);
            tab.BoundsCloseBox.Inflate(7, 7);
            g.DrawImage(close, xClose, yClose);

            // Icons are drawn at most 16x16, and the text then moves 18 pixels right.
            int x = tab.Bounds.Left + 5;
            int y = rect.Top + 10;
            if (tab.Image != null) {
                int wid = Math.Min(16, tab.Image.Width), hei = Math.Min(16, tab.Image.Height);
                g.DrawImage(tab.Image, x, y - 1, wid, hei);
                x += 18;
            }

            Font font = this.Font;
            // 24 pixels on the right are kept for the close box, and 2 more when selected.
            // Example: unselected, rect right 240 and x 5 give 211.
            int textWidth = rect.Right - x - 24;
            if (selected) {
                textWidth -= 2;
            }
            string text = tab.Text;
            if (text == null) text = string.Empty;
            if (tab.TextShortenAlgorithm != null) {
                text = tab.TextShortenAlgorithm(g, font, textWidth, text);
            } else {
                text = GraphicsUtil.ShortenText(g, font, textWidth, text, "..", true);
            }
            using (Brush brush = new SolidBrush(color)) {
                g.DrawString(text, font, brush, x, y);
            }
        }

        /// <summary>
        /// The strip width minus 10 is shared evenly, capped at MaxWidthPerTab. Each tab is 30
        /// pixels high and sits on the bottom edge. Lefts build up as a double so rounding doesn't
        /// drift. Example: width 500 with 3 tabs gives 163.33, so lefts are 0, 163 and 326. Zero
        /// tabs divides by 1 instead of 0.
        /// </summary>
        public virtual void LayoutTabs() {
            int win = this.Width - 10;
            double tabWid = (double)win / (double)(Tabs.Count <= 0 ? 1 : Tabs.Count);
            if (tabWid > MaxWidthPerTab) {
                tabWid = MaxWidthPerTab;
            }

            int hei = 30;
            int top = this.Height - hei;
            double left = 0;

            foreach(Tab tab in Tabs) {
                tab.Bounds = new Rectangle((int)left, top, (int)tabWid, hei);
                left += tabWid;
            }
        }

        /// <summary>
        /// Draws full copies left to right. The last copy is scaled into whatever width is left,
        /// e.g. width 25 with a 10-pixel image draws widths 10, 10 and 5. Width 0 or less draws
        /// nothing.
        /// </summary>
        private static void PaintImageTiled(Graphics g, int x, int y, int width, Image img) {
            while (width > 0) {
                int wid = Math.Min(width, img.Width);
                g.DrawImage(img, x, y, wid, img.Height);
                x += wid;
                width -= wid;
            }
        }

        /// <summary>
        /// Vertical gradient, one line per pixel row, from colA toward colB. Example: height 4 with
        /// red going from 0 to 100 draws rows 0, 25, 50 and 75.
        /// </summary>
        private static void DrawShaded(Graphics g, Rectangle rect, Color colA, Color colB) {
            if (rect.Height <= 1) {
                return; // avoid divide-by-zero later
            }

            double rAdjust = (double)(colB.R - colA.R) / (double)rect.Height;
            double gAdjust = (double)(colB.G - colA.G) / (double)rect.Height;
            double bAdjust = (double)(colB.B - colA.B) / (double)rect.Height;

            for (int i = 0; i < rect.Height; i++) {
                Color color = System.Drawing.Color.FromArgb((int)(colA.R + (rAdjust * i)), (int)(colA.G + (gAdjust * i)), (int)(colA.B + (bAdjust * i)));
                Pen pen = new Pen(color, 1);
                g.DrawLine(pen, rect.Left, i + rect.Top, rect.Right, i + rect.Top);
                pen.Dispose();
            }
        }


        /// <summary>
        /// Returns the first tab whose last laid-out bounds contain the point, or null.
        /// </summary>
        private Tab GetTabAt(int x, int y) {
            foreach (Tab tab in Tabs) {
                if (tab.Bounds.Contains(x, y)) {
                    return tab;
                }
            }

            return null;
        }

        private void XTabControl_Resize(object sender, EventArgs e) {
            Invalidate();
        }

        /// <summary>
        /// Subscribed in Load; keeps the selected content the same size and position as the content
        /// area when the parent resizes.
        /// </summary>
        protected void Parent_Resize(object sender, EventArgs e) {
            if (SelectedTab != null) {
                SelectedTab.Content.Bounds = this.contentArea.Bounds;
            }
        }

        /// <summary>
        /// Repaints only when the hovered tab or the close-box hover state changes.
        /// </summary>
        protected void XTabControl_MouseMove(object sender, MouseEventArgs e) {
            Tab mouse = GetTabAt(e.X, e.Y);
            Boolean closeOver = IsOverCloseButton(e.X, e.Y);
            if (mouse != MouseOverTab) {
                OverClose = closeOver;
                MouseOverTab = mouse;
                Refresh();
            } else if (closeOver != OverClose) {
                OverClose = closeOver;
                Refresh();
            }
        }

        protected void XTabControl_MouseLeave(object sender, EventArgs e) {
            if (MouseOverTab != null) {
                MouseOverTab = null;
                Refresh();
            }
        }

        /// <summary>
        /// A left click on the close box closes the tab and a left click elsewhere selects it. A
        /// middle or right click closes the hovered tab.
        /// </summary>
        protected void XTabControl_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                ignoreDoubleClick = true;
                if (MouseOverTab != null) {
                    if (IsOverCloseButton(e.X, e.Y)) {
                        CloseTab(MouseOverTab);
                    } else {
                        ignoreDoubleClick = false;
                        SelectTab(MouseOverTab);
                    }
                }
            } else if (e.Button == MouseButtons.Middle || e.Button == MouseButtons.Right) {
                ignoreDoubleClick = true;
                if (MouseOverTab != null) {
                    this.CloseTab(MouseOverTab);
                }
            } else {
                ignoreDoubleClick = true;
            }
        }

        /// <summary>
        /// Uses the close-box rectangle from the last paint, so it only answers for the hovered
        /// tab.
        /// </summary>
        protected Boolean IsOverCloseButton(int x, int y) {
            return MouseOverTab != null && MouseOverTab.BoundsCloseBox.Contains(x, y) && MouseOverTab.AllowClose;
        }

        /// <summary>
        /// Compares by reference and returns the first tab holding this control, or null.
        /// </summary>
        public Tab FindTab(Control control) {
            foreach (Tab tab in Tabs) {
                if (tab.Content == control) {
                    return tab;
                }
            }

            return null;
        }

        public delegate void TabsChangedHandler();

        public interface TabSelectedListener {
        	void TabSelected();
        }

        /// <summary>
        /// Subscribes only to the parent present at load; a later parent change is not picked up.
        /// </summary>
        protected void XTabControl_Load(object sender, EventArgs e) {
            if (this.Parent != null) {
                this.Parent.Resize += new EventHandler(Parent_Resize);
                this.Parent.CursorChanged += new EventHandler(Parent_CursorChanged);
            }
        }

        /// <summary>
        /// Passes the cursor on to every content control and the content area, and ignores any that
        /// fail.
        /// </summary>
        private void XTabControl_CursorChanged(object sender, EventArgs e) {
            foreach (Tab tab in Tabs) {
                try {
                    tab.Content.Cursor = this.Cursor;
                } catch {}
            }
            try { this.contentArea.Cursor = this.Cursor; } catch {}
        }

        private void Parent_CursorChanged(object sender, EventArgs e) {
           this.Cursor = this.Parent.Cursor;
        }

        public void CloseCurrentTab() {
            Tab tab = SelectedTab;
            if (tab != null) {
                CloseTab(tab);
            }
        }

        private void XTabControl_DoubleClick(object sender, EventArgs e) {
            if (!ignoreDoubleClick) {
                if (MouseOverTab != null) {
                    CloseTab(MouseOverTab);
                }
            }
            ignoreDoubleClick = false;
        }

        private void XTabControl_MouseUp(object sender, MouseEventArgs e) {
            ignoreDoubleClick = false;
        }
    }
}
