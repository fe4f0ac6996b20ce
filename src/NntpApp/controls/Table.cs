using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.tracking;
using NntpApp.controls;
using NntpApp.nntp;

namespace NntpApp.controls
{
	/// <summary>
	/// Kann einfach mit Beliebigen Objekten gefuellt werden.
	/// Anzeige ist beliebig konfigurierbar.
	/// </summary>
	public class Table<T>:TableBase
	{
		#region Fields
		public NntpApp.util.TextControlAdapter RedirectInputToTextbox;

		private string TableSortColumnPart = "sortby";
		private string TableColumnPart = "content";
		public bool AutoResize = true;
		public bool EnableMouseMultisection = true;
		public bool EnableItemMouseOver = true;

		private string ID;

		private List<Column> columns = new List<Column>();
		private List<LayerElement> layerElements = new List<LayerElement>();
		private System.ComponentModel.IContainer components;
		private int clickedTitle = -1;
		private int mouseoverTitle = -1;
		private int sortColumn = -1;
		private bool sortDown = true;
		private int moveColumn = -1;
		private bool resizeColumn;
		private int resizeColumnIdx;
		private int resizeColumnStartX;
		private bool needResize = true;
		private int focusIndex = -1;

		private Rectangle Header;
		private Rectangle ListArea;

		// Scrolling-Variablen
		private int ScrollIndex;
		private int ItemsPerPage;

		// Mouse-Variablen
		private int curX;
		private int curY;
		private int downX;
		private int downY;

		private Color ColorBackground = WinUtil.ColorControlLight;
		private Color ColorTitleBG = WinUtil.ColorControl;
		private Color ColorTitleClicked = System.Drawing.Color.DarkGray;
		private Color ColorTitleMouseover = System.Drawing.Color.FromArgb(250, 248, 243);
		private Color ColorTitleSorted = WinUtil.ColorControlDark;
		private Color ColorSeperator1 = System.Drawing.Color.FromArgb(240, 240, 240);
		private Color ColorSeperator2 = System.Drawing.Color.FromArgb(230, 230, 230);
		private Color ColorSeperatorOver1 = System.Drawing.Color.FromArgb(249, 169, 0);
		private Color ColorSeperatorOver2 = System.Drawing.Color.FromArgb(252, 194, 71);
		private Color ColorDivider1 = System.Drawing.Color.FromArgb(199, 197, 178);
		private Color ColorDivider2 = System.Drawing.Color.FromArgb(255, 255, 255);
		private Color ColorDivider = System.Drawing.Color.FromArgb(240, 240, 240);

		private SelectionMode selectionMode = SelectionMode.One;
		private Map<int, bool> SelectedIndex = new Map<int, bool>();

		private int lastMouseX = 0;
		private int lastMouseY = 0;

		private int mouseDownIndex = -1;

		public List<T> Items = new List<T>();

		public bool CaptureFocus = true;

		private int mouseOverIndex = -1;
		private bool canDragDrop;

		private bool canChangeSelection = true;
		public bool CanChangeSelection
		{
			get { return canChangeSelection; }
			set { canChangeSelection = value; }
		}

		private bool scrollBarAlwaysVisible;

		public System.Drawing.Image ImageHeaderBackground = Images.Background1;
		public System.Drawing.Image ImageHeaderBackgroundSelected = Images.Background1Dark;

		private bool ClickOnMouseUp;

		private string search = string.Empty;
		private int searchOffset = -1;
		#endregion

		#region Constructor and Properties
		public Table()
		{
			InitializeComponent();
		}

		public SelectionMode SelectionMode
		{
			set { selectionMode = value; }
			get { return selectionMode; }
		}


		public bool ScrollBarAlwaysVisible
		{
			set { scrollBarAlwaysVisible = value; }
			get { return scrollBarAlwaysVisible; }
		}
		public event SortEventHandler Sort;
		public event ClickItemHandler ClickItem;
		public event ClickItemHandler DoubleClickItem;
		public event ClickItemHandler ClickLayerItem;
		public event ClickItemHandler DoubleClickLayerItem;
		public event SelectionChangedHandler SelectionChanged;
		public event ClickHeaderHandler ClickHeader;
		public event DragDropItemsHandler DragDropItems;
		public event SearchHandler Search;
		#endregion

		private int LayerElementWidth
		{
			get
			{
				return ListArea.Width - (vScrollBar.Visible ? vScrollBar.Width : 0);
			}
		}

		public int FirstVisibleItemIndex
		{
			get
			{
				if (Items.Count == 0)
				{
					return 0;
				}
				return ScrollIndex;
			}
		}

		public int LastVisibleItemIndex
		{
			get
			{
				return System.Math.Min(FirstVisibleItemIndex + ItemsPerPage, Items.Count);
			}
		}

		public void ItemsUpdated()
		{
			this.Refresh();
			if (Items.Count <= ItemsPerPage)
			{
				ScrollTo(0);
			}
			else if (focusIndex != -1)
			{
				MoveFocus(focusIndex);
			}
			else
			{
				ScrollTo(ScrollIndex);
			}
			DoLayout();
			ResizeColumns();
			this.Refresh();
		}

		public void ReplaceItems(List<T> items)
		{
			this.Items = items;
			this.SetNoSelection();
			this.SetNoFocus();
			ScrollTo(0);
			this.Refresh();
		}

		// Config
		public void LoadConfig(string id)
		{
			// The ".2" suffix is part of every settings key built from this ID, so settings stored
			// under the bare id are never read here.
			this.ID = id + "." + 2;
			if (this.ID != null)
			{
				for (int i = 0; i < columns.Count; ++i)
				{
					Column column = columns[i];
					if (column.CanResize)
					{
						int width = AppConfig.Instance.GetInt("TableCfg." + this.ID + ".column." + column.Name + ".width", column.Width);
						// A stored width is clamped to the column's MinWidth..MaxWidth range, so a
						// value edited by hand cannot make a column vanish or overflow.
						width = System.Math.Min(System.Math.Max(width, column.MinWidth), column.MaxWidth);
						column.Width = width;
					}
					column.SortIndex = i;
					// A stored position outside 0..Count-1 is ignored and the column keeps its
					// current index; two columns with equal stored indexes end up in sort order.
					int idx = AppConfig.Instance.GetInt("TableCfg." + this.ID + ".column." + column.Name + ".idx", i);
					if (idx >= 0 && idx < columns.Count)
						column.SortIndex = idx;
				}
				// sort columns
				columns.Sort(new Column.SortByIndex());
			}
		}

		void SaveConfig()
		{
			if (this.ID != null)
			{
				for (int i = 0; i < columns.Count; ++i)
				{
					Column column = columns[i];
					if (column.CanResize)
						AppConfig.Instance.Set("TableCfg." + this.ID + ".column." + column.Name + ".width", column.Width);
					// The saved position is the current list index, which LoadConfig later reads
					// back as SortIndex.
					AppConfig.Instance.Set("TableCfg." + this.ID + ".column." + column.Name + ".idx", i);
				}
				AppConfig.Instance.Save();
			}
		}

		/// <summary>Returns the focused item</summary>
		public T GetFocusItem()
		{
			if (focusIndex >= 0 && focusIndex < Items.Count)
			{
				return Items[focusIndex];
			}
			return default(T);
		}

		public List<Column> GetColumns()
		{
			return columns;
		}

		public Column GetColumn(string name)
		{
			foreach (Column column in columns)
			{
				if (column.Name.Equals(name))
				{
					return column;
				}
			}
			return null;
		}

		public List<LayerElement> GetLayerElements()
		{
			return layerElements;
		}

		public void SetNoSort()
		{
			this.SetSort(string.Empty, true);
		}

		public void SetSort(string column, bool down)
		{
			if (column != null)
			{
				for (int i = 0; i < columns.Count; ++i)
				{
					if (columns[i].Name == column)
					{
						sortColumn = i;
						sortDown = down;
						return;
					}
				}
			}
			sortColumn = -1;
			sortDown = true;
		}

		public void AddLayerElement(LayerElement Element)
		{
			if (Element == null)
			{
				return;
			}
			Element.Table = this;
			layerElements.Add(Element);
		}

		/// <summary>
		/// Fuegt am Ende der Tabelle eine neue Spalte hinzu
		/// </summary>
		public Column AddColumn(string name, string caption, int width)
		{
			Column column = new Column();
			column.Name = name;
			column.Caption = caption;
			column.Width = width;

			columns.Add(column);

			needResize = true;

			return column;
		}

		public Column AddDateColumn(string name, string caption, GetText colDate, int width)
		{
			Column column = this.InternalAddPlatformAdaptedColumn(name, caption, width);
			column.AddText(colDate);
			column.IsInvertedSort = true;
			return column;
		}

		public Column AddSizeColumn(string name, string caption, GetTextStyle colSize, int width)
		{
			Column column = this.InternalAddPlatformAdaptedColumn(name, caption, width);
			column.AddTextStyle(colSize);
			column.IsInvertedSort = true;
			return column;
		}

		public Column AddCountColumn(string name, string caption, GetTextStyle colCount, int width)
		{
			Column column = this.InternalAddPlatformAdaptedColumn(name, caption, width);
			column.AddTextStyle(colCount);
			column.IsInvertedSort = true;
			return column;
		}

		public Column AddRatingColumn(string name, string caption, int width)
		{
			Column column = this.AddColumn(name, caption, width);
			column.IsInvertedSort = true;
			return column;
		}

		public Column AddNewsgroupColumn(string name, string caption, GetTextStyle colCount, int width)
		{
			Column column = this.InternalAddPlatformAdaptedColumn(name, caption, width);
			column.AddTextStyle(colCount);
			column.IsInvertedSort = false;
			return column;
		}

		private Column InternalAddPlatformAdaptedColumn(string name, string caption, int originalWidth)
		{
			originalWidth = PlatformSpecificNntpApp.Instance.AdjustTableColumnWidth(originalWidth);

			Column column = this.AddColumn(name, caption, originalWidth);
			return column;
		}

		public void InsertColumn(string beforeColumn, Column column)
		{
			lock (this)
			{
				if (!columns.Contains(column))
				{
					int i = columns.Count;
					for (int x = 0; x < columns.Count; ++x)
					{
						if (columns[x].Name == beforeColumn)
						{
							i = x;
							break;
						}
					}
					columns.Insert(i, column);
					needResize = true;
				}
			}
		}

		public void RemoveColumn(Column column)
		{
			lock (this)
			{
				columns.Remove(column);
				needResize = true;
				this.Refresh();
			}
		}

		private bool IsMinimized()
		{
			if (this.ParentForm != null && this.ParentForm.WindowState == FormWindowState.Minimized)
			{
				return true;
			}
			if (this.Width < 50)
			{
				return true;
			}
			return false;
		}

		private void DoLayout()
		{
			AppLog.Trace("table", "DoLayout()");
			if (IsMinimized())
			{
				return;
			}
			// Rows that fit below the header; the 4 pixels are the border inset. Example: height
			// 208, header 20, row height 18 gives (208 - 4 - 20) / 18 = 10.
			ItemsPerPage = (this.Height - 4 - headerHeight) / itemHeight;

			if (ItemsPerPage < 0) ItemsPerPage = 0;

			bool wasSliderEnabled = vScrollBar.Enabled;
			// The scrollbar is enabled only when the items overflow one page;
			// ScrollBarAlwaysVisible can still show it disabled.
			bool showScroll = Items.Count > ItemsPerPage;
			vScrollBar.Enabled = showScroll;

			if (scrollBarAlwaysVisible)
			{
				showScroll = true;
			}
			if (showScroll)
			{
				vScrollBar.Visible = true;
				WinUtil.SetBounds(vScrollBar, this.Width - vScrollBar.Width - 2, headerHeight + 3, int.MinValue, this.Height - headerHeight - 5);
				try
				{
					// set Minimum and Maximum to 0..(Items.Count - 1)
					// because this directly represents the ScrollIndex
					vScrollBar.Minimum = 0;
					// The scroll range maps one step to one row, so Value is used directly as
					// ScrollIndex; Maximum is at least 1 because an empty range is not accepted.
					vScrollBar.Maximum = System.Math.Max(1, Items.Count - 1);
					if (vScrollBar.Value > Items.Count - 1)
					{
						vScrollBar.Value = System.Math.Max(Items.Count - 1, 0);
					}
				}
				catch (Exception ex)
				{
					AppLog.Log(ex);
				}
				// LargeChange equals one page, so clicking the track moves by exactly the visible
				// row count.
				vScrollBar.LargeChange = ItemsPerPage;
			}
			else
			{
				vScrollBar.Visible = false;
			}

			// When no scrollbar is shown every row fits, so the list must start at row 0.
			if (!vScrollBar.Visible)
			{
				ScrollIndex = 0;
			}

			// Showing or hiding the scrollbar changes the usable width, so column widths must be
			// recomputed on the next paint.
			if (vScrollBar.Visible != wasSliderEnabled)
			{
				needResize = true;
			}

			Header = new Rectangle(2, 2, this.Width - 4, headerHeight);
			ListArea = new Rectangle(2, Header.Bottom + 1, this.Width - (vScrollBar.Visible ? vScrollBar.Width : 0), this.Height - Header.Bottom - 2);

			// Without a border the header and list grow by one pixel on each side to use the space
			// a border would take.
			if (BorderStyle == BorderStyle.None)
			{
				Header.X -= 1;
				Header.Y -= 1;
				Header.Width += 2;
				ListArea.X -= 1;
				ListArea.Y -= 1;
				ListArea.Width += 2;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		private DoubleBufferPanel panel;
		private VScrollBar vScrollBar;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel = new NntpApp.controls.DoubleBufferPanel();
			this.vScrollBar = new System.Windows.Forms.VScrollBar();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.panel.Controls.Add(this.vScrollBar);
			this.panel.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.panel.Location = new System.Drawing.Point(0, 0);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(384, 208);
			this.panel.TabIndex = 3;
			this.panel.DoubleClick += new System.EventHandler(this.panel_DoubleClick);
			this.panel.MouseWheel += delegate(Object a, MouseEventArgs b)
			{
				Console.WriteLine("wheel");
			};
			this.panel.MouseEnter += new System.EventHandler(this.panel_MouseEnter);

			this.panel.MouseLeave += new System.EventHandler(this.panel_MouseLeave);

			this.panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TableControl_MouseDown);
			this.panel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.TableControl_MouseMove);
			this.panel.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Paint);
			this.panel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.TableControl_MouseUp);
			// 
			// vScrollBar
			// 
			this.vScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.vScrollBar.Location = new System.Drawing.Point(366, 3);
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.Size = new System.Drawing.Size(16, 205);
			this.vScrollBar.SmallChange = 3;
			this.vScrollBar.TabIndex = 3;
			this.vScrollBar.ValueChanged += new System.EventHandler(this.vScrollBar_ValueChanged);
			// 
			// Table
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.panel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.Name = "Table";
			this.Size = new System.Drawing.Size(384, 208);
			this.Enter += new System.EventHandler(this.Table_Enter);
			this.ChangeUICues += new System.Windows.Forms.UICuesEventHandler(this.Table_ChangeUICues);
			this.Load += new System.EventHandler(this.TableControl_Load);
			this.Leave += new System.EventHandler(this.Table_Leave);
			this.Resize += new System.EventHandler(this.TableControl_Resize);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Table_KeyPress);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TableControl_KeyDown);
			this.panel.ResumeLayout(false);
			this.ResumeLayout(false);
        }
		#endregion

		private void panel_MouseEnter(object sender, EventArgs e)
		{
		}

		private void panel_Paint(object sender, PaintEventArgs ea)
		{
			try
			{
				this._panel_Paint(sender, ea);
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
			}
		}

		public void RefreshItem(int Index)
		{
			if (Index < ScrollIndex)
			{
				return;
			}

			if (ListArea.Top + ItemHeight * (Index - ScrollIndex + 1) > ListArea.Bottom)
			{
				return;
			}

			panel.Invalidate(new Rectangle(0, ListArea.Top + ItemHeight * (Index - ScrollIndex), ListArea.Width, ItemHeight));
		}

		public void RefreshLayerElement(int ItemIndex, LayerElement LayerElement)
		{
			if (LayerElement == null)
			{
				return;
			}

			if (ItemIndex < ScrollIndex)
			{
				// not displayed
				return;
			}

			if (ListArea.Top + ItemHeight * (ItemIndex - ScrollIndex + 1) > ListArea.Bottom)
			{
				// not displayed
				return;
			}

			int NewLeft, NewRight;
			LayerElement.GetPaintArea(this.LayerElementWidth, out NewLeft, out NewRight);

			panel.Invalidate(new Rectangle(NewLeft, ListArea.Top + ItemHeight * (ItemIndex - ScrollIndex), NewRight - NewLeft + 1, ItemHeight));
		}

		private void _panel_Paint(object sender, PaintEventArgs e)
		{
			if (IsMinimized())
			{
				return;
			}

			// Layout is redone on every paint so ItemsPerPage and the list rectangles match the
			// current size before drawing.
			this.DoLayout();

			// The resize flag is cleared before ResizeColumns so column fitting runs once per
			// change, not on every paint.
			if (this.needResize)
			{
				this.needResize = false;
				this.ResizeColumns();
			}

			Graphics g = e.Graphics;
			Rectangle bounds = e.ClipRectangle;

			// The header is painted only when the dirty area reaches above the list, so row-only
			// repaints skip it.
			if (bounds.Y < ListArea.Top)
			{
				this.PaintHeader(g);
			}

			// Sichtbaren Bereich bestimmen
			int Top = Math.Max(e.ClipRectangle.Y, ListArea.Y);
			int Bottom = Math.Min(e.ClipRectangle.Bottom, ListArea.Bottom);
			int Left = Math.Max(ListArea.Left, e.ClipRectangle.Left);
			int Right = Math.Min(ListArea.Right, e.ClipRectangle.Right);

			using (Brush backgroundBrush = new SolidBrush(ColorBackground))
			{
				g.FillRectangle(backgroundBrush, Left, Top, Right - Left + 1, Bottom - Top);
			}

			int yPos2 = ListArea.Top;
			PaintContext ctx = new PaintContext();
			ctx.control = this;
			ctx.font = this.Font;
			if (ctx.font == null)
			{
				ctx.font = null;
			}
			ctx.g = g;
			ctx.focused = this.Focused;
			ctx.height = this.SelectionHeight;
			ctx.fontHeight = this.Font.Height;
			// Vertically centers text in a row: row height 18 with font height 13 gives a padding
			// of 2; negative values are cut to 0 below.
			ctx.textPad = (this.itemHeight - this.Font.Height) / 2;
			ctx.table = this;
			for (int r = ScrollIndex; r < Items.Count; r++)
			{
				// Rows wholly above the dirty area are skipped but still advance the y position so
				// later rows land in the right place.
				if (yPos2 + ItemHeight - 1 < e.ClipRectangle.Y)
				{
					yPos2 += ItemHeight;
					continue;
				}
				if (yPos2 > e.ClipRectangle.Top + e.ClipRectangle.Height - 1)
				{
					break;
				}
				ctx.obj = Items[r];
				ctx.y = yPos2;
				ctx.selected = SelectedIndex.ContainsKey(r);
				ctx.index = r;

				PlatformSpecificNntpApp.Instance.GetListItemHighlightColors(
					System.Drawing.Color.Black,
					System.Drawing.Color.White,
					r != mouseOverIndex || ctx.selected ? System.Drawing.Color.Empty : ColorMouseOver,
					true,
					r == mouseOverIndex || ctx.selected,
					out ctx.backgroundColor,
					out ctx.textColor
				);

				if (ctx.textPad < 0) ctx.textPad = 0;

				if (ctx.selected || r == mouseOverIndex)
				{
					using (Brush sbrush = new SolidBrush(ctx.backgroundColor))
					{
						g.FillRectangle(sbrush, ListArea.Left, ctx.y, ListArea.Width, SelectionHeight);
					}
				}

				foreach (Column c in columns)
				{
					ctx.x = (int)c.Left;
					ctx.width = c.Width - 3;

					// Sichtbaren Bereich ueberpruefen
					if (ctx.x > Right)
					{
						// Out of right window edge
					}
					else if (ctx.x + ctx.width < Left)
					{
						// Out of left window edge
						continue;
					}
					else
					{
						foreach (Element element in c.Elements)
						{
							element.Paint(ctx);
						}
					}
				}

				// Layer elements are drawn after all columns so they lie on top of the row across
				// the full list width.
				foreach (Element element in layerElements)
				{
					ctx.x = ListArea.Left;
					ctx.width = this.LayerElementWidth;
					element.Paint(ctx);
				}

				yPos2 += itemHeight;
			}

			// While a header is dragged, a vertical line marks the column it would be swapped
			// with.
			if (moveColumn != -1)
			{
				Column column = (Column)columns[moveColumn];
				int x = (int)column.Left;
				using (Pen pen = new Pen(Color.DarkGray, 2))
				{
					g.DrawLine(pen, x, 2, x, (float)Height);
				}
			}

			// BorderStyle zeichnen
			if (this.BorderStyle != System.Windows.Forms.BorderStyle.None)
			{
				g.DrawRectangle(Pens.Silver, 0, 0, this.Width - 1, this.Height - 1);
			}
		}

		private void PaintHeader(Graphics g)
		{
			int xPos = Header.Left;
			int yPos = Header.Top;

			int spaceToShift = (headerHeight - this.Font.Height) / 2;

			if (spaceToShift < 0) spaceToShift = 0;

			for (int i = 0; i < columns.Count; ++i)
			{
				Column column = columns[i];

				// Column.Left is assigned only here while painting the header; hit tests and row
				// painting rely on the values from the last header paint.
				column.Left = xPos;
				int width = column.Width;
				// Schleppt die letzte Spalte mit, wird sie auf die breite des Fensters gezogen
				if (i == columns.Count - 1)
				{
					width = System.Math.Max(width, Header.Right - xPos);
				}

				Color color = ColorTitleBG;
				if (i == clickedTitle)
				{
					color = ColorTitleClicked;
				}
				else if (i == mouseoverTitle)
				{
					color = ColorTitleMouseover;
				}
				else if (i == sortColumn)
				{
					color = ColorTitleSorted;
				}
				bool last = i == columns.Count - 1;
				bool mouseOver = (i == mouseoverTitle && i != clickedTitle);
				if (headerHeight > 0)
				{
					DrawTitleRect(g, color, xPos, yPos, width - 1, headerHeight, last, mouseOver, (i == sortColumn), column.CanSort);
				}

				// Text room is the column width minus 5, minus 12 more when the sort arrow is
				// drawn and minus the icon width plus 3 when there is an icon.
				int spaceX = width - 5;
				if (sortColumn == i)
				{
					spaceX -= 12;
				}

				int imgWidthOffset = 0;
				if (column.Icon != null && headerHeight > 0)
				{
					g.DrawImage(column.Icon, xPos + 3, yPos + ((headerHeight - column.Icon.Height) / 2));
					imgWidthOffset = column.Icon.Width + 3;
					spaceX -= imgWidthOffset;
				}

				if (headerHeight > 0 && sortColumn == i && column.ShowSortArrow)
				{
					// IsInvertedSort flips the arrow, so columns such as dates show the opposite
					// arrow for the same sort direction.
					DrawArrow(g, xPos + width - 10, yPos + headerHeight / 2, (!column.IsInvertedSort ? !sortDown : sortDown));
				}

				if (headerHeight > 0)
				{
					Font headerFont = this.Font;
					if (this.HeaderFont != null)
					{
						headerFont = this.HeaderFont;
					}

					using (Brush textBrush = new SolidBrush(this.ColorHeaderText))
					{
						string s = GraphicsUtil.ShortenText(g, headerFont, spaceX, column.Caption, "..", true);
						g.DrawString(s, headerFont, textBrush, xPos + 3 + imgWidthOffset, yPos + spaceToShift, Table<T>.StringFormatInst);
					}
				}

				xPos += column.Width;
			}
		}

		private void DrawArrow(Graphics g, int x, int y, bool down)
		{
			// Draws five lines growing one pixel wider each step, giving a 5-row triangle pointing
			// up or down.
			int dir = down ? -1 : 1;
			y = down ? y + 3 : y - 2;
			int l = 0;
			using (Pen p = new Pen(ColorArrow))
			{
				for (int i = 0; i < 5; i++)
				{
					g.DrawLine(p, x - l, y, x + l + 1, y);
					l++;
					y += dir;
				}
			}
		}

		private void DrawTitleRect(Graphics g, Color color, int x, int y, int width, int height, bool isLast, bool isMouseOver, bool  isSorted, bool canSort)
		{
			System.Drawing.Image BackgrImage = ImageHeaderBackground;
			if (isSorted || (isMouseOver && canSort))
			{
				BackgrImage = ImageHeaderBackgroundSelected;
			}
			RepeatImage(g, BackgrImage, x - 1, y, width + 1, height);
			using (Pen pen = new Pen(ColorSeperator1))
			{
				g.DrawLine(pen, x - 1, y + height - 1, x + width, y + height - 1);
			}
			using (Pen pen = new Pen(ColorSeperator2))
			{
				g.DrawLine(pen, x - 1, y + height, x + width, y + height);
			}
			if (isMouseOver)
			{
				if (canSort)
				{
					using (Pen pen = new Pen(ColorSeperatorOver1))
					{
						g.DrawLine(pen, x, y + height - 1, x + width - 3, y + height - 1);
					}
					using (Pen pen = new Pen(ColorSeperatorOver2))
					{
						g.DrawLine(pen, x, y + height, x + width - 4, y + height);
					}
				}
			}
		}

		private void Draw3DFrame(Graphics g, int x, int y, int width, int height)
		{
			g.DrawRectangle(Pens.DarkGray, x, y, width, height);
			g.DrawRectangle(Pens.DimGray, x + 1, y + 1, width - 2, height - 2);
		}

		private void RepeatImage(Graphics g, System.Drawing.Image img, int x, int y, int width, int height)
		{
			if (img != null)
			{
				int imgWidth = img.Width;
				// Tiles the image across the width, drawing the last copy narrower to fit; an
				// image of width 0 draws nothing.
				while (width > 0 && imgWidth > 0)
				{
					int x2 = Math.Min(imgWidth, width);
					g.DrawImage(img, x, y, x2, height);
					x += x2;
					width -= x2;
				}
			}
		}

		private void TableControl_Load(object sender, EventArgs e)
		{
			ResizeColumns();
			DoLayout();
			if (this.ParentForm != null)
			{
				this.ParentForm.Activated += new EventHandler(RefreshHandler);
			}
			this.LostFocus += new EventHandler(RefreshHandler);
			if (this.ParentForm != null)
			{
				this.ParentForm.LostFocus += new EventHandler(RefreshHandler);
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			this.Refresh();
		}

		private void RefreshHandler(object sender, EventArgs e)
		{
			this.Refresh();
		}

		private void TableControl_Resize(object sender, EventArgs e)
		{
			DoLayout();
			ResizeColumns();
			this.Refresh();
		}

		// Mausaktionen
		private static double Distance(int dX, int dY)
		{
			return System.Math.Sqrt(dX*dX + dY*dY);
		}

		private void UpdateMouseOverIndex()
		{
			int oldMouseOverIndex = mouseOverIndex;
			int newMouseOverIndex = GetIndexByPosition(curX, curY);
			if (newMouseOverIndex != oldMouseOverIndex)
			{
				mouseOverIndex = newMouseOverIndex;
				RefreshItem(newMouseOverIndex);
				RefreshItem(oldMouseOverIndex);
			}			
		}

		private void TableControl_MouseMove(object sender, MouseEventArgs e)
		{
			this.curX = e.X;
			this.curY = e.Y;

			// Focus is taken only after the mouse has moved at least 25 pixels since the last
			// capture, so a small jitter does not steal focus from other controls.
			if (Distance(e.X - lastMouseX, e.Y - lastMouseY) >= 25)
			{
				this.lastMouseX = e.X;
				this.lastMouseY = e.Y;
				if (!this.Focused && this.ParentForm.ContainsFocus && Items.Count > 0)
				{
					if (this.CaptureFocus)
					{
						this.Focus();
					}
				}
			}

			int newTitle = IsOverTitle(curX, curY);
			// While the left button is held no header is hot, so a drag over the header does not
			// highlight titles.
			if ((e.Button & MouseButtons.Left) != MouseButtons.None)
			{
				newTitle = -1;
			}
			if (e.Button == MouseButtons.None && newTitle == -1)
			{
				if (EnableItemMouseOver)
				{
					UpdateMouseOverIndex();
				}
			}
			if (mouseoverTitle != newTitle)
			{
				mouseoverTitle = newTitle;
				this.Refresh();
			}

			// A move counts as a drag only after more than 5 pixels of horizontal plus vertical
			// travel from the press point.
			bool move = (Math.Abs(e.X - downX) + Math.Abs(e.Y - downY)) > 5;
			var canresize = isInResizeRange(e.X, e.Y);
			// While resizing, width grows by the mouse delta since the last event and is capped to
			// 0..MaxWidth; MinWidth is not applied here.
			if (resizeColumn && ((e.Button & MouseButtons.Left) != MouseButtons.None) && resizeColumnIdx < columns.Count)
			{
				Column c = columns[resizeColumnIdx];
				c.Width += e.X - resizeColumnStartX;
				if (c.Width < 0)
					c.Width = 0;
				if (c.Width > c.MaxWidth)
					c.Width = c.MaxWidth;
				ResizeColumns();
				this.Refresh();
				resizeColumnStartX = e.X;
				// The layout is saved on every resize step, so settings are written many times
				// during one drag.
				SaveConfig();
			}
			else if (canresize && resizeColumn && move)
			{
				resizeColumnStartX = e.X;
			}
			else if (canresize && !resizeColumn && clickedTitle == -1)
			{
				// isInResizeRange has just set resizeColumnIdx, because resizeColumn is false in
				// this branch.
				Column c = columns[resizeColumnIdx];
				if (c.CanResize)
				{
					resizeColumn = true;
					resizeColumnStartX = e.X;
					SetCursor(Cursors.SizeWE);
				}
			}
			else if (!canresize && resizeColumn)
			{
				resizeColumn = false;
				if (this.Cursor == Cursors.SizeWE)
				{
					SetCursor(Cursors.Default);
				}
			}

			if (clickedTitle != -1)
			{
				Column c = columns[clickedTitle];
				if (c.CanMove)
				{
					if (move)
					{
						int tmoveColumn = this.IsOverTitle(e.X, -1);
						if (tmoveColumn != moveColumn)
						{
							moveColumn = tmoveColumn;
							this.Refresh();
						}
					}
				}
			}

			if (e.Button == MouseButtons.Left)
			{
				// Dragging further than 10 pixels with the left button starts either range
				// selection or drag-and-drop.
				double dist = System.Math.Sqrt(((double)(downX - e.X))*(downX - e.X) + (downY - e.Y)*(downY - e.Y));
				if (dist > 10)
				{
					if (mouseDownIndex != -1)
					{
						// Selektionsbereich laengs ziehen

						int ItemIndex = this.GetIndexByPosition(e.X, e.Y);
						int NewScrollIndex = -1;
						// Dragging below or above the control extends the selection by one row
						// past the page and scrolls one row per move event.
						if (e.Y >= this.Height)
						{
							NewScrollIndex = ScrollIndex + 1;
							ItemIndex = Math.Min(Items.Count - 1, ScrollIndex + ItemsPerPage + 1);
						}
						else if (e.Y <= 0)
						{
							NewScrollIndex = ScrollIndex - 1;
							ItemIndex = Math.Max(0, ScrollIndex - 1);
						}

						// A range drag replaces the selection with every row between the press row
						// and the current row.
						if (ItemIndex >= 0)
						{
							ClickOnMouseUp = false;
							int min = System.Math.Min(ItemIndex, mouseDownIndex);
							int max = System.Math.Max(ItemIndex, mouseDownIndex);
							SelectedIndex.Clear();
							for (int i = min; i <= max; ++i)
							{
								SelectedIndex[i] = true;
							}
							if (SelectionChanged != null)
							{
								SelectionChanged(GetSelectedItems());
							}
						}

						if (NewScrollIndex != -1)
						{
							this.ScrollTo(NewScrollIndex);
						}
					}
					else if (canDragDrop)
					{
						if (DragDropItems != null)
						{
							DragDropItems(GetSelectedItems());
						}
						canDragDrop = false;
					}
				}
				this.Refresh();
			}
		}

		private void SetCursor(Cursor cursor)
		{
			this.Cursor = cursor;
		}

		public int GetIndexByPosition(int x, int y)
		{
			if (ListArea.Contains(x, y))
			{
				// Row under a point: (y - top) / row height + ScrollIndex; a point below the last
				// item returns -1.
				int idx = (y - ListArea.Top) / itemHeight + ScrollIndex;
				if (idx >= 0 && idx < Items.Count)
				{
					return idx;
				}
			}
			return -1;
		}

		int IsOverTitle(int x, int y)
		{
			// Header hit tests use a strip of headerHeight + 4 pixels; passing a negative y always
			// tests only the x position.
			if (y >= headerHeight + 4)
			{
				return -1;
			}
			int xPos = 2;
			for (int i = 0; i < columns.Count; ++i)
			{
				Column column = columns[i];
				// Column borders are inclusive on both sides, so a point exactly on a border
				// belongs to the left column.
				if (x >= xPos && x <= xPos + column.Width)
				{
					return i;
				}
				xPos += column.Width;
			}
			return -1;
		}

		bool isInResizeRange(int x, int y)
		{
			if (y >= headerHeight + 4)
			{
				return false;
			}
			int xPos = 2;
			// The right edge of the last column is never a resize handle, so only inner borders
			// within 5 pixels can be dragged.
			for (int i = 0; i < columns.Count - 1; ++i)
			{
				Column column = columns[i];
				xPos += column.Width;
				if (System.Math.Abs(xPos - x) < 5)
				{
					// While a resize is active, the column index is frozen so the cursor can leave
					// the border without switching columns.
					if (!resizeColumn)
					{
						resizeColumnIdx = i;
					}
					return true;
				}
			}
			return false;
		}

		private void ResizeColumns()
		{
			// don't resize if there's nothing to be resized
			if (columns.Count == 0 || !AutoResize) return;

			// The free width to fill is the header width minus the scrollbar when it is visible.
			int maxWidth = Header.Width;
			int currWidth = 0;
			if (vScrollBar.Visible)
				maxWidth -= vScrollBar.Width;
			Column lastColumn = columns[columns.Count - 1];
			// The last resizable column absorbs the difference; if no column is resizable the last
			// column is used.
			foreach (Column column in columns)
			{
				currWidth += column.Width;
				if (column.CanResize)
					lastColumn = column;
			}

			// Example: columns totalling 300 in a 384-wide header grow the chosen column by 84;
			// totalling 400 shrink it by 16, but never below its MinWidth.
			if (currWidth <= maxWidth)
			{
				// column fits - stretch last column
				lastColumn.Width += maxWidth - currWidth;
				return;
			}
			else
			{
				lastColumn.Width = System.Math.Max(lastColumn.MinWidth, lastColumn.Width - (currWidth - maxWidth));
				return;
			}
		}
		#region Mouse Actions

		private void TableControl_MouseDown(object sender, MouseEventArgs e)
		{
			this.OnMouseDown(e);

			downX = e.X;
			downY = e.Y;

			if (e.Button == MouseButtons.Left)
			{
				panel_Click(sender, null, true);
			}

			if (e.Button == MouseButtons.Right)
			{
				int index = GetIndexByPosition(e.X, e.Y);
				// A right click on an already selected row keeps the selection, so a context menu
				// can act on multiple rows.
				if (!SelectedIndex.ContainsKey(index))
				{
					panel_Click(sender, null, true);
				}
			}
			// A middle click selects the row and then acts as a double click.
			if (e.Button == MouseButtons.Middle)
			{
				panel_Click(sender, null, true);
				panel_DoubleClick(sender, null);
				return;
			}

			int title = IsOverTitle(e.X, e.Y);
			// A press on a title starts a possible sort or move; a press on a resize border does
			// not.
			if (e.Button == MouseButtons.Left && title >= 0)
			{
				if (!resizeColumn)
				{
					clickedTitle = title;
					this.Refresh();
					return;
				}
			}

			this.Focus();
		}

		private void TableControl_MouseUp(object sender, MouseEventArgs e)
		{
			this.canDragDrop = false;
			if (this.mouseDownIndex != -1)
			{
				mouseDownIndex = -1;
			}

			// A header dropped on another column swaps the two columns, and the sort column index
			// follows the column it belonged to.
			if (this.moveColumn != -1)
			{
				// Die Spalten die verschoben werden sollen anderschreiben
				if (this.clickedTitle != -1)
				{
					// Wenn die geklickte Spalte nicht gueltig, wurde nicht verschoben
					Column temp = (Column)columns[this.clickedTitle];
					Column temp2 = (Column)columns[this.moveColumn];
					columns[this.moveColumn] = temp;
					columns[this.clickedTitle] = temp2;
					if (this.sortColumn == this.clickedTitle)
					{
						this.sortColumn = this.moveColumn;
					}
					else if (this.sortColumn == this.moveColumn)
					{
						this.sortColumn = this.clickedTitle;
					}
				}
				// Aufraeumen
				this.moveColumn = -1;
				this.clickedTitle = -1;
				this.Refresh();
				this.SaveConfig();
			}

			// Klick oder fallengelassen
			if (this.clickedTitle != -1)
			{
				Column column = this.columns[this.clickedTitle];
				if (column.CanSort)
				{
					if (this.sortColumn != this.clickedTitle)
					{
						this.sortColumn = this.clickedTitle;
						this.sortDown = true;
					}
					else
					{
						this.sortDown = !this.sortDown;
					}
					if (this.Sort != null)
					{
						// remember selected
						List<T> selected = GetSelectedItems();

						// sort list
						this.Sort(this.Items, column.Name, this.sortDown);

						// restore selection
						SetSelection(selected);

						// scroll table
						ScrollTo(0);
					}
				}
				if (this.ClickHeader != null)
				{
					this.ClickHeader(column.Name);
				}
			}

			clickedTitle = -1;
			this.Refresh();

			// A plain click on a row that was already selected is settled here: the selection
			// shrinks to that row unless a drag took place.
			if (ClickOnMouseUp && e.Button == MouseButtons.Left)
			{
				// remove selected state of all items
				SelectedIndex.Clear();
				// change it properly on mouse up
				this.panel_Click(sender, null, false);
			}
		}

		// Scrollen
		public void ScrollTo(int index)
		{
			this.ScrollTo(index, true, true);
		}

		/// <summary>
		/// Clamps index to 0..(Items.Count - ItemsPerPage), so the last page is always full; with
		/// fewer items than a page the result is 0. Example: 100 items, 20 per page, index 95
		/// becomes 80.
		/// </summary>
		private void ScrollTo(int index, bool moveScrollbar, bool changeFocus)
		{
			if (index > Items.Count - ItemsPerPage)
			{
				index = Items.Count - ItemsPerPage;
			}
			if (index < 0)
			{
				index = 0;
			}
			// Scrolling to the top clears the focus unless the caller asked to keep it; MoveFocus
			// passes false so keyboard focus survives.
			if (index == 0)
			{
				if (changeFocus)
				{
					focusIndex = -1;
				}
			}

			if (index != ScrollIndex)
			{
				// Pixel shift for the scroll: moving from row 10 to row 13 with 18-pixel rows
				// gives dy = -54, so content moves up and a 54-pixel strip at the bottom is
				// repainted.
				int dy = -(index - this.ScrollIndex) * ItemHeight;
				// Blitting only works when the shift is smaller than the visible list; a larger
				// jump falls back to a full invalidate because nothing on screen can be reused.
#if WXWIDGETS
				if (WxWidgetsControl != null && Math.Abs(dy) < this.Height - Header.Height)
				{
					// use scroll to improve performance
					Rectangle area = this.ListArea;
					// Positive dy scrolls content down: the source area shrinks by dy and the
					// uncovered strip at the top of the list is repainted.
					if (dy > 0)
					{
						area.Height = area.Height - dy;
						WxWidgetsControl.ScrollWindowPixels(0, dy, area);
						WxWidgetsControl.Refresh(false, new Rectangle(0, ListArea.Top, ListArea.Width, dy));
					}
					else
					{
						// Negative dy scrolls content up: the source area starts dy pixels lower,
						// and the uncovered strip at the bottom of the list is repainted.
						area.Height = area.Height - (-dy);
						area.Y = area.Y + (-dy);
						WxWidgetsControl.ScrollWindowPixels(0, dy, area);
						WxWidgetsControl.Refresh(false, new Rectangle(0, ListArea.Bottom + dy, ListArea.Width, -dy));
					}
				}
				else
#endif
				{
					base.Invalidate();
				}
			}
			// ScrollIndex is updated only after the blit, because dy above is computed from the
			// old value.
			this.ScrollIndex = index;
			// After a scroll the row under a still cursor changes, so the hover row is recomputed
			// from the last mouse position.
			if (this.mouseOverIndex != -1)
			{
				this.UpdateMouseOverIndex();
			}

			if (moveScrollbar)
			{
				// Setting Value raises ValueChanged, which writes ScrollIndex again and refreshes;
				// an out-of-range value throws and is only logged.
				try
				{
					vScrollBar.Value = index;
				}
				catch (Exception ex)
				{
					AppLog.Log(ex);
				}
			}
		}



		protected override void OnMouseWheel(MouseEventArgs e)
		{
			int ds = 7;
			if (e.Delta > 0)
			{
				this.ScrollTo(this.ScrollIndex - ds);
			}
			if (e.Delta < 0)
			{
				this.ScrollTo(this.ScrollIndex + ds);
			}
		}

		private void vScrollBar_ValueChanged(object sender, EventArgs e)
		{
			AppLog.Trace("table", "value_changed to " + this.vScrollBar.Value + ", items=" + Items.Count + ", ItemsPerPage=" + this.ItemsPerPage);
			ScrollIndex = this.vScrollBar.Value;
			this.Refresh();
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Shift)
			{
				return true;
			}
			if (keyData == Keys.Up)
			{
				this.MoveFocus(focusIndex-1);
				return true;
			}
			if (keyData == Keys.Down)
			{
				this.MoveFocus(focusIndex+1);
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		private void TableControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.PageDown)
			{
				e.Handled = true;
				MoveFocus(focusIndex + this.ItemsPerPage);
			}
			else if (e.KeyCode == Keys.PageUp)
			{
				e.Handled = true;
				MoveFocus(focusIndex - this.ItemsPerPage);
			}
			else if (e.KeyCode == Keys.Home)
			{
				e.Handled = true;
				MoveFocus(0);
			}
			else if (e.KeyCode == Keys.End)
			{
				e.Handled = true;
				MoveFocus(Items.Count);
			}
		}

		public void MoveFocus(int idx)
		{
			if (idx < 0)
			{
				idx = 0;
			}
			// On an empty list idx ends at -1 after both clamps, which is then stored as the focus
			// and as a selected key.
			if (idx >= Items.Count)
			{
				idx = Items.Count - 1;
			}
			focusIndex = idx;
			// In MultiExtended mode the keyboard only replaces the selection while at most one row
			// is selected, so arrow keys do not wipe a larger mouse selection.
			if ((selectionMode == SelectionMode.One && this.canChangeSelection)
				|| (selectionMode == SelectionMode.MultiExtended && SelectedIndex.Count <= 1))
			{
				// select normally
				SelectedIndex.Clear();
				SelectedIndex[idx] = true;
				if (SelectionChanged != null)
				{
					List<T> items = new List<T>();
					if (idx >= 0 && idx < Items.Count)
					{
						items.Add(Items[idx]);
					}
					SelectionChanged(items);
				}
			}
			// Keeps the focused row on screen: above the page it becomes the first row, below the
			// page it becomes the last row.
			if (idx < ScrollIndex)
			{
				// Without the focus flag, scrolling to row 0 would clear focusIndex; the second
				// call scrolls again with changeFocus false.
				ScrollTo(idx);
				ScrollTo(idx, true, false);
				focusIndex = idx;
			}
			else if (idx > ScrollIndex + ItemsPerPage - 1)
			{
				// Example: 20 rows per page and focus moved to row 45 gives ScrollIndex 26, so
				// rows 26..45 are shown.
				ScrollTo(idx - ItemsPerPage + 1, true, false);
			}
			this.Refresh();
		}

		private Element GetElementAt(int x, int y)
		{
			try
			{
				int index = this.GetIndexByPosition(x, y);
				if (index == -1 || index < 0 || index >= Items.Count)
				{
					return null;
				}
				Column column = null;
				int over = this.IsOverTitle(x, -1);
				if (over >= 0)
				{
					column = (Column)columns[over];
				}
				if (column == null && layerElements.Count == 0)
				{
					return null;
				}

				PaintContext ctx = new PaintContext();
				ctx.control = this;
				ctx.height = this.itemHeight;
				ctx.obj = Items[index];
				ctx.g = this.CreateGraphics();
				ctx.font = ctx.control.Font;
				ctx.fontHeight = ctx.font.Height;

				try
				{
					for (int i = 0; i < layerElements.Count; ++i)
					{
						ctx.width = this.LayerElementWidth;
						ctx.x = x;
						// Coordinates passed to elements are relative to the row top, and for
						// columns relative to the column's left edge.
						ctx.y = (y - ListArea.Top) % this.itemHeight;
						if (layerElements[i].IsSomethingAt(ctx, ctx.x, ctx.y))
						{
							return layerElements[i];
						}
					}
					if (column != null)
					{
						ctx.width = column.Width;
						ctx.x = x - (int)column.Left;
						ctx.y = (y - ListArea.Top) % this.itemHeight;
						foreach (Element element in column.Elements)
						{
							if (element.IsSomethingAt(ctx, ctx.x, ctx.y))
							{
								return element;
							}
						}
					}
				}
				finally
				{
					ctx.g.Dispose();
				}

				return null;
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
				return null;
			}
		}

		private bool IsSomethingAt(int x, int y)
		{
			return this.GetElementAt(x, y) != null;
		}

		private void panel_Click(object sender, EventArgs e, bool realClick)
		{
			NntpApp.nntp.AppLog.Trace("event", "Table.panel_Click");
			this.canDragDrop = false;
			ClickOnMouseUp = false;
			this.mouseDownIndex = -1;
			bool changedSelection = false;
			int index = GetIndexByPosition(downX, downY);

			// mouse multi selection
			if (EnableMouseMultisection && SelectionMode == SelectionMode.MultiExtended && index != -1)
			{
				if (!IsSomethingAt(curX, curY) || (!SelectedIndex.ContainsKey(index)))
				{
					mouseDownIndex = index;
				}
			}
			Keys k = ModifierKeys;
			bool controlHold = (k & Keys.Control) != Keys.None;
			bool shiftHold = (k & Keys.Shift) != Keys.None;
			if (index != -1)
			{
				canDragDrop = true;

				bool newFocus = true;
				if (selectionMode == SelectionMode.One && this.canChangeSelection)
				{
					// normal selection
					SelectedIndex.Clear();
					SelectedIndex.Add(index, true);
					changedSelection = true;
				}
				else if (selectionMode == SelectionMode.MultiSimple && this.canChangeSelection)
				{
					// simple multi selection
					if (SelectedIndex.ContainsKey(index))
					{
						SelectedIndex.Remove(index);
					}
					else
					{
						SelectedIndex.Add(index, true);
					}
					changedSelection = true;
				}
				else if (selectionMode == SelectionMode.MultiExtended && this.canChangeSelection)
				{

					// ctrl+shift+click selection: add/remove single lines
					// shift+click selection: from to
					// ctrl+click selection: add/remove single lines
					// click selection: postpone to mouse up
					if (controlHold)
					{
						// ctrl+shift+click or ctrl+click
						if (SelectedIndex.ContainsKey(index))
						{
							SelectedIndex.Remove(index);
						}
						else
						{
							SelectedIndex.Add(index, true);
						}
						changedSelection = true;
					}
					else if (shiftHold)
					{
						// A Shift click selects from the focused row to the clicked row; without a
						// focused row it does nothing and focus moves.
						if (focusIndex != -1)
						{
							int min = focusIndex;
							int max = index;
							if (min > max)
							{
								int temp = min;
								min = max;
								max = temp;
							}
							SelectedIndex.Clear();
							for (int i = min; i <= max; ++i)
							{
								if (!SelectedIndex.ContainsKey(i))
								{
									SelectedIndex.Add(i, true);
								}
							}
							// The focus stays at the anchor so repeated Shift clicks extend from
							// the same row.
							newFocus = false;
							changedSelection = true;
						}
					}
					// A plain click on a selected row defers the change to mouse up so a drag of
					// the selection can start first.
					if (!controlHold && !shiftHold && this.canChangeSelection)
					{
						if (SelectedIndex.ContainsKey(index))
						{
							ClickOnMouseUp = true;
						}
						else
						{
							SelectedIndex.Clear();
							SelectedIndex.Add(index, true);
							changedSelection = true;
						}
					}
				}
				if (newFocus)
				{
					focusIndex = index;
				}
				if (changedSelection)
				{
					if (SelectionChanged != null)
					{
						List<T> items = GetSelectedItems();
						SelectionChanged(items);
					}
				}
				if (realClick)
				{
					Element e2 = GetElementAt(curX, curY);
					int over = IsOverTitle(curX, -1);
					NntpApp.nntp.AppLog.Trace("table", "clicked on element " + e2);
					// An element with its own Clicked handler takes the click; otherwise ClickItem
					// fires only when the point lies within a column.
					if (e2 != null && e2.Clicked != null)
					{
						e2.Clicked(Items[index], index, null);
					}
					else if (this.ClickItem != null)
					{
						if (over >= 0)
						{
							string colName = ((Column)columns[over]).Name;
							ClickItem(Items[index], index, colName);
						}
					}
				}
				this.Refresh();
			}
		}

		public List<T> GetSelectedItems()
		{
			// Selected items are returned in row order; indexes past the list end and null items
			// are skipped.
			List<int> indexes = new List<int>(SelectedIndex.Keys);
			indexes.Sort();
			List<T> selected = new List<T>();
			foreach (int i in indexes)
			{
				if (i >= 0 && i < Items.Count)
				{
					T obj = Items[i];
					if (obj != null)
					{
						selected.Add(obj);
					}
				}
			}
			return selected;
		}

		public T GetSelectedItem()
		{
			List<T> items = this.GetSelectedItems();
			if (items.Count > 0)
			{
				return items[0];
			}
			return default(T);
		}

		public T GetMouseOverItem()
		{
			if (this.mouseOverIndex >= 0 && this.mouseOverIndex < Items.Count)
			{
				return Items[mouseOverIndex];
			}
			return default(T);
		}

		public List<T> GetVisibleItems()
		{
			List<T> items = new List<T>();
			for (int i = this.FirstVisibleItemIndex; i < this.LastVisibleItemIndex; ++i)
			{
				items.Add(Items[i]);
			}
			return items;
		}

		public void SetNoSelection()
		{
			this.SelectedIndex.Clear();
			this.focusIndex = -1;
		}

		public void SetSelectedIndex(int idx)
		{
			this.SelectedIndex.Clear();
			this.SelectedIndex[idx] = true;
		}

		public void SetSelection(List<T> selItems)
		{
			// Selection is restored by item equality, so items found multiple times in Items all
			// become selected.
			Set<T> set = new Set<T>(selItems);
			SelectedIndex.Clear();
			for (int i = 0; i < Items.Count; ++i)
			{
				T o = Items[i];
				if (o != null)
				{
					if (set.Contains(o))
					{
						SelectedIndex[i] = true;
					}
				}
			}
		}

		public void SetSelectedItem(T obj)
		{
			List<T> items = new List<T>();
			if (obj != null)
			{
				items.Add(obj);
			}
			SetSelection(items);
		}

		public void SetNoFocus()
		{
			this.focusIndex = -1;
		}

		public void SetFocusIndex(int focusIndex)
		{
			this.focusIndex = focusIndex;
		}

		public void SelectAll()
		{
			SelectedIndex.Clear();
			for (int i = 0; i < Items.Count; ++i)
			{
				this.SelectedIndex[i] = true;
			}
			this.Refresh();
			this.FireSelectionChanged(this.Items);
		}

		private void FireSelectionChanged(List<T> items)
		{
			try
			{
				if (this.SelectionChanged != null)
				{
					this.SelectionChanged(new List<T>(items));
				}
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
			}
		}

		private void panel_DoubleClick(object sender, EventArgs e)
		{
			int index = GetIndexByPosition(curX, curY);
			if (index != -1)
			{
				Element e2 = GetElementAt(curX, curY);
				int over = IsOverTitle(curX, -1);
				if (e2 != null && e2.DoubleClicked != null)
				{
					e2.DoubleClicked(Items[index], index, null);
				}
				else if (this.DoubleClickItem != null)
				{
					if (over >= 0)
					{
						string colName = ((Column)columns[over]).Name;
						this.DoubleClickItem(Items[index], index, colName);
					}
				}
			}
		}
		#endregion



		private void Table_Enter(object sender, EventArgs e)
		{
			this.Refresh();
		}

		private void Table_Leave(object sender, EventArgs e)
		{
			this.Refresh();
		}

		/// <summary>
		/// Names the table for screen readers, read out when it is reached with the Tab key.
		/// </summary>
		public void SetTabLabel(string label)
		{
			AccessibleName = label;
		}

		public void Localize(XResource resources)
		{
            this.Localize(resources, "col_");
		}

        public void Localize(XResource resources, string prefix)
        {
			foreach (Column column in columns)
			{
                string key = prefix + column.Name;
                if (resources.Contains(key))
				{
                    string caption = resources.GetString(key);
					if (caption != null)
					{
						column.Caption = caption;
					}
				}
			}
		}

		public void Clear()
		{
			this.Items = new List<T>();
			this.SetNoFocus();
			this.SetNoSelection();
			ScrollTo(0);
			this.Refresh();
		}

		private static string DefaultShorten(System.Drawing.Graphics g, System.Drawing.Font font, int width, string text)
		{
			return GraphicsUtil.ShortenText(g, font, width, text, "..", true);
		}

		private static string ReverseShorten(System.Drawing.Graphics g, System.Drawing.Font font, int width, string text)
		{
			return GraphicsUtil.ShortenText(g, font, width, text, "..", false);
		}

		protected static string NullShorten(System.Drawing.Graphics g, System.Drawing.Font font, int width, string text)
		{
			return text;
		}

		public static TableShortenAlgorithm ShortenDefaultAlgorithm = new TableShortenAlgorithm(DefaultShorten);
		public static TableShortenAlgorithm ShortenReverseAlgorithm = new TableShortenAlgorithm(ReverseShorten);

		public static TableShortenAlgorithm GetTableShortenAlgorithm(TextShortenAlgorithm algorithm)
		{
			switch (algorithm)
			{
				case TextShortenAlgorithm.Default:
					return ShortenDefaultAlgorithm;
				case TextShortenAlgorithm.Newsgroup:
					return GroupShortName.ShortenGroupNameInst;
				case TextShortenAlgorithm.NewsgroupAB:
					return GroupShortName.ShortenGroupName2Inst;
				default:
					return ShortenDefaultAlgorithm;
			}
		}

		private void Table_ChangeUICues(object sender, UICuesEventArgs e)
		{
			this.Table_Enter(null, null);
		}

		private void Table_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Redirect Input-Key to another Textbox.
			if (this.RedirectInputToTextbox != null && RedirectInputToTextbox.IsActive)
			{
				if (!char.IsControl(e.KeyChar))
				{
					// Redirect printable characters
					RedirectInputToTextbox.Focus();
					RedirectInputToTextbox.Text = e.KeyChar.ToString();
					RedirectInputToTextbox.Select(1, 0);
					e.Handled = true;
					return;
				}
				else if (e.KeyChar == '\t' || e.KeyChar == ' ' || e.KeyChar == (char) 8) // Space, Tab and Backspace
				{
					RedirectInputToTextbox.Text = string.Empty;
					RedirectInputToTextbox.Focus();
					e.Handled = true;
					return;
				}
			}

			if (this.Search != null)
			{
				if (e.KeyChar == ' ')
				{
					e.Handled = true;
					// Space searches again from the row after the last hit, cycling through
					// matches of the same text.
					int offset = FindItem(search, this.searchOffset + 1);
					this.searchOffset = offset;
					SelectSearchItem(offset);
				}
				else if (e.KeyChar <= ' ')
				{
					this.search = string.Empty;
					this.searchOffset = -1;
				}
				else
				{
					e.Handled = true;
					search = search + e.KeyChar;

					int offset = 0;
					offset = FindItem(search, offset);
					// When the longer text matches nothing, the search restarts with only the
					// newly typed character.
					if (offset == -1)
					{
						search = "" + e.KeyChar;
						offset = FindItem(search, 0);
					}
					this.searchOffset = offset;

					SelectSearchItem(offset);
				}
			}
		}

		private void SelectSearchItem(int idx)
		{
			if (idx != -1)
			{
				SetSelectedIndex(idx);
				SetFocusIndex(idx);
				if (idx != -1)
				{
					// Scrolls when the found row is above the page or in its last row.
					if (idx < ScrollIndex || idx >= ScrollIndex + ItemsPerPage - 1)
					{
						ScrollTo(idx);
					}
				}
				// FIRE CHANGED
				try
				{
					if (SelectionChanged != null)
					{
						SelectionChanged(this.GetSelectedItems());
					}
				}
				catch (Exception ex)
				{
					AppLog.Log(ex);
				}
				this.Refresh();
			}
		}

		private int FindItem(string search, int offset)
		{
			if (search == string.Empty || Search == null)
			{
				return -1;
			}
			// The search text is lowercased before being passed on; matching is left to the Search
			// handler.
			search = search.ToLower();
			for (int i = offset; i < Items.Count; ++i)
			{
				if (Search(Items[i], search))
				{
					return i;
				}
			}
			return -1;
		}

		private void panel_MouseLeave(object sender, EventArgs e)
		{
			if (mouseoverTitle != -1)
			{
				this.mouseoverTitle = -1;
				this.Refresh();
			}

			if (mouseOverIndex != -1)
			{
				int oldMouseOverIndex = mouseOverIndex;
				this.mouseOverIndex = -1;
				RefreshItem(oldMouseOverIndex);
			}
		}

		#region Delegate Types
		/// <summary>
		/// Handler for Click Events on Items (rows)
		/// If you click a element, the element's Clicked-Handler catch your click, else the Click-Handler does it.
		/// Columnname can be null, if you click below the last item.
		/// </summary>
		/// <param name="item">Item the user had clicked</param>
		/// <param name="index">Index of Item</param>
		/// <param name="column">Column-ID. May be NULL!</param>
		public delegate void ClickItemHandler(T item, int index, string column);
		public delegate void ClickHeaderHandler(string column);
		public delegate string GetText(T obj);
		public delegate NntpApp.util.XTextStyle GetTextStyle(T obj);
		public delegate System.Drawing.Image GetImage(T obj);
		public delegate void SortEventHandler(List<T> list, string column, bool down);
		public delegate void SelectionChangedHandler(List<T> selectedItems);
		public delegate void DragDropItemsHandler(List<T> items);
		public delegate bool SearchHandler(T obj, string search);
		#endregion
		#region Sub-Types
		public class Element
		{
			public ClickItemHandler Clicked;
			public ClickItemHandler DoubleClicked;

			public Element()
			{
			}

			public virtual void Paint(PaintContext ctx)
			{
			}

			public virtual bool IsSomethingAt(PaintContext ctx, int x, int y)
			{
				return false;
			}
		}

		public abstract class LayerElement:Element, ITrackable
		{
			public Table<T> Table{get;set;}

			protected LayerElement()
			{
			}

			public abstract void GetPaintArea(int Width, out int NewLeft, out int NewRight);

			#region ITrackable Member

			public void EnableTracking()
			{
			}

			public abstract void Refresh(long milliseconds);

			public abstract TrackingItemDesc GetDescription(TrackingItem item);

			public abstract void GetTrackableItems(TrackingItems items, List<object> children);
			#endregion
		}

		public class TextElement:Element
		{
			private GetText getText;

			public TextElement(GetText getText)
			{
				this.getText = getText;
			}

			public override void Paint(PaintContext ctx)
			{
				string text = getText(ctx.obj);
				if (text != null)
				{
					int pad = 5;
					ctx.x += pad;
					ctx.width -= pad;

					System.Drawing.Font font = ctx.font;
					text = Table<T>.DefaultShorten(ctx.g, font, ctx.width, text);

					System.Drawing.Brush textBrush = new SolidBrush(ctx.textColor);
					ctx.g.DrawString(text, font, textBrush, ctx.x, ctx.y + ctx.textPad, Table<T>.StringFormatInst);

					int width = (int)ctx.g.MeasureString(text, font).Width;
					ctx.x += width;
					ctx.width -= width;
				}
			}

			public override bool IsSomethingAt(PaintContext ctx, int x, int y)
			{
				string text = getText(ctx.obj);

				if (StringUtil.IsEmpty(text))
				{
					return false;
				}

				int width = (int)ctx.g.MeasureString(text, ctx.font).Width;
				// Hits cover the measured text plus 10 pixels beyond its end.
				return x <= width + 10;
			}
		}

		public class TextStyle:NntpApp.util.XTextStyle
		{
			public System.Drawing.Font Font;
			public TextStyle()
			{
			}
		}

		public class TextStyleElement:Element
		{
			private GetTextStyle getText;

			public TextStyleElement(GetTextStyle getText)
			{
				this.getText = getText;
			}

			public override void Paint(PaintContext ctx)
			{
				NntpApp.util.XTextStyle text = getText(ctx.obj);
				if (text == null)
				{
					return;
				}

				// A Progress of 0 or more draws a bar; values above 100 are drawn as 100.
				if (text.Progress >= 0)
				{
					this.PaintProgressBarWithText(ctx, text);
				}
				else
				{
					this.PaintText(ctx, text);
				}
			}

			public override bool IsSomethingAt(PaintContext ctx, int x, int y)
			{
				NntpApp.util.XTextStyle text = getText(ctx.obj);
				if (text == null)
				{
					return false;
				}

				if (text.Progress >= 0)
				{
					return true;
				}

				if (StringUtil.IsEmpty(text.Text))
				{
					return false;
				}

				System.Drawing.Font font = (text is TextStyle) ? ((TextStyle)text).Font : null;
				if (font == null)
				{
					font = ctx.font;
				}

				int textWidth;
				System.Drawing.SizeF size = ctx.g.MeasureString(text.Text, font);
				textWidth = (int)size.Width;

				int pad = 0;

				if (text.Align < 0)
				{
					return x <= textWidth + pad;
				}
				else if (text.Align == 0)
				{
					// Centered text matches when x lies within half the text width of the column
					// middle.
					return Math.Abs(((int)ctx.width / 2) - x) < (textWidth + pad) / 2;
				}

				return x >= ctx.width - textWidth - pad;
			}

			private void PaintProgressBarWithText(PaintContext ctx, NntpApp.util.XTextStyle text)
			{
				int perc = Math.Min(100, text.Progress);
				int width = ctx.width - 2;
				// Filled length: 40 percent of a 102-pixel column gives a width of 100 and a fill
				// of 40 pixels.
				int value = perc * width / 100;

				Color c1 = ctx.table.ColorProgressA;
				Color c2 = ctx.table.ColorProgressB;
				if (ctx.selected)
				{
					c1 = System.Drawing.Color.White;
					c2 = System.Drawing.Color.LightBlue;
				}

				int x1 = ctx.x;
				int y1 = ctx.y + 1;

				int x2 = x1 + value;
				int y2 = y1 + ctx.height - 3;

				if (!ctx.selected)
				{
					GraphicsUtil.Draw3DBarVerticalGradient(ctx.g, WinUtil.ColorControlLight, WinUtil.ColorControl, x1, y1, x1 + width, y2);
				}
				if (x1 + width - x1 > 4)
				{
					GraphicsUtil.Draw3DFrame(ctx.g, x1, y1, x1 + width, y2);
				}
				if (x2 - x1 > 4)
				{
					GraphicsUtil.Draw3DBarVerticalGradient(ctx.g, c1, c2, x1, y1, x2, y2);
				}

				int oldW = (int)ctx.width;
				int oldX = ctx.x;
				bool oldSelected = ctx.selected;
				var oldColor = text.Color;

				// The text is drawn twice with clipping: in a contrast color over the filled part
				// and in its own color over the rest.
				ctx.g.SetClip(new Rectangle(ctx.x, ctx.y, x2 - ctx.x, ctx.height));
				text.Color = ctx.selected ? XColor.Black : XColor.White;
				ctx.selected = false ;
				PaintText(ctx, text);

				ctx.selected = oldSelected;
				ctx.width = oldW;
				ctx.x = oldX;

				ctx.g.SetClip(new Rectangle(x2, ctx.y, ctx.x + ctx.width - x2, ctx.height));
				text.Color = oldColor;
				PaintText(ctx, text);
				ctx.g.ResetClip();
			}

			private void PaintText(PaintContext ctx, NntpApp.util.XTextStyle text)
			{
				int pad = 5;
				ctx.x += pad;
				ctx.width -= pad;

				string s = text.Text;
				var font = (text is TextStyle) ? ((TextStyle)text).Font : null;
				if (font == null)
				{
					font = ctx.font;
				}
				if (s != null)
				{
					var shorten = NntpApp.controls.Table<T>.GetTableShortenAlgorithm(text.Shorten);
					s = shorten(ctx.g, font, ctx.width, s);
					int sWidth;
					System.Drawing.SizeF size = ctx.g.MeasureString(s, font);
					sWidth = (int)size.Width;
					int x;
					int oldWidth = (int)ctx.width;
					if (text.Align < 0)
					{
						x = ctx.x;
						ctx.x += sWidth;
						ctx.width -= sWidth;
					}
					else if (text.Align == 0)
					{
						x = ctx.x + ((int)ctx.width - sWidth) / 2;
						ctx.x += (int)ctx.width;
						ctx.width = 0;
					}
					else
					{
						x = ctx.x + (int)ctx.width - sWidth;
						ctx.x += (int)ctx.width;
						ctx.width = 0;
					}
					Color fg = ctx.selected ? ctx.textColor : WinUtil.ToColor(text.Color);
					Brush textBrush = new SolidBrush(fg);
					try
					{
						ctx.g.DrawString(s, font, textBrush, x, ctx.y + ctx.textPad, Table<T>.StringFormatInst);
					}
					finally
					{
						textBrush.Dispose();
					}
				}
			}
		}

		public class ImageElement:Element
		{
			private GetImage getImage;
			private int width;

			public ImageElement(GetImage getImage, int width)
			{
				this.getImage = getImage;
				this.width = width;
			}

			public override void Paint(PaintContext ctx)
			{
				System.Drawing.Image img = getImage(ctx.obj);
				if (img != null && ctx.width > 0)
				{
					bool clipped = false;
					if (img.Width > ctx.width)
					{
						// don't draw behind right margin of column
						clipped = true;
						ctx.g.SetClip(new Rectangle(ctx.x, ctx.y, ctx.width, ctx.height));
					}
					// The image is centered in the element's reserved width, and the element
					// advances by the larger of that width and the image width.
					int hPad = System.Math.Max(0, (this.width - img.Width) / 2);
					int vPad = System.Math.Max(0, ctx.textPad + (ctx.fontHeight - img.Height) / 2);
					ctx.g.DrawImage(img, ctx.x + hPad, ctx.y + vPad, img.Width, img.Height);
					
					if (clipped)
					{
						ctx.g.ResetClip();
					}
				}

				if (img != null)
				{
					int adv = System.Math.Max(this.width,img.Width);
					ctx.width -= adv;
					ctx.x += adv;
				}
			}

			public override bool IsSomethingAt(PaintContext ctx, int x, int y)
			{
				// Image hits include 5 pixels on each side of the reserved width.
				return x >= -5 && x <= this.width + 5;
			}
		}

		public class SpaceElement:Element
		{
			private int width;

			public SpaceElement(int width)
			{
				this.width = width;
			}

			public override void Paint(PaintContext ctx)
			{
				ctx.x += width;
			}
		}

		public class Column
		{
			public string Name;

			public string Caption;

			public int Width = 200;

			public int MinWidth = 20;

			public int MaxWidth = int.MaxValue;

			public Image Icon = null;

			public int Left;

			public int SortIndex = 0;

			public bool CanResize = true;

			public bool CanSort = true;

			public bool CanMove = true;

			// invert automatic arrow (desc when ascending and vice versa)
			public bool IsInvertedSort = false;

			public bool ShowSortArrow = true;

			public List<Element> Elements = new List<Element>();

			public Column()
			{
			}

			public TextElement AddText(GetText getText)
			{
				TextElement text = new TextElement(getText);
				Elements.Add(text);
				return text;
			}

			public TextStyleElement AddTextStyle(GetTextStyle getText)
			{
				TextStyleElement text = new TextStyleElement(getText);
				Elements.Add(text);
				return text;
			}

			public ImageElement AddImage(GetImage getImage, int width)
			{
				ImageElement image = new ImageElement(getImage, width);
				Elements.Add(image);
				return image;
			}

			public SpaceElement AddSpace(int width)
			{
				SpaceElement space = new SpaceElement(width);
				Elements.Add(space);
				return space;
			}

			public class SortByIndex : NntpApp.util.DelegateComparer<Column>
			{
				public override IComparable Get(Column column)
				{
					return column.SortIndex;
				}
			}
		}

		public class PaintContext
		{
			public System.Drawing.Graphics g;
			public int x;
			public int y;
			public int width;
			public int height;
			public int textPad;
			public System.Drawing.Font font;
			public int fontHeight;
			public T obj;
			public Table<T> control;

			public bool selected;
			public bool focused;
			public TableBase table;
			public int index; // index of value

			public System.Drawing.Color backgroundColor;
			public System.Drawing.Color textColor;

			public PaintContext()
			{
			}
		}
		#endregion
		private static readonly StringFormat StringFormatInst = InitStringFormat();
		private static StringFormat InitStringFormat()
		{
			StringFormat inst = new StringFormat();
            inst.FormatFlags |= StringFormatFlags.NoWrap;
			return inst;
		}
	}
}
