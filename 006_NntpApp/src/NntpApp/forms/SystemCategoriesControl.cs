/*
 * Draws the system categories as a three-column grid of icons with captions, and lets the user
 * hover over one and click it to select it. InitCategories builds the Item list. Paint lays out
 * each item and stores its image and text rectangles on it. The mouse handlers hit-test against
 * those stored rectangles. A click sets selectedItem and raises OnSelectedCategoryChanged;
 * SelectCategory sets it without raising the event. When the application's categories change, the
 * list is rebuilt on the main thread and the previous category is selected again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.controls;

namespace NntpApp.forms
{
	/// <summary>
	/// displays the system categories as a grid of icons
	/// </summary>
	public class SystemCategoriesControl : UserControl
	{
		public static XResource resources = new XResource("nntpapp.Resources.strings-SystemCategoriesControl.txt");

		/// <summary>
		/// The list order sets each item's grid position: index i goes to column i % 3 and row i /
		/// 3.
		/// </summary>
		public List<Item> items = new List<Item>();
		/// <summary>
		/// Paint shows the hover highlight only when overItem differs from selectedItem.
		/// </summary>
		public Item selectedItem = null;
		public Item overItem = null;
		/// <summary>
		/// OffsetY is the top of the first row and ElementHeight is the row pitch. Paint and
		/// GetPreferredHeight both use them, so layout and height stay in step.
		/// </summary>
		public int OffsetY = 32;
		public int ElementHeight = 55;

		/// <summary>
		/// Holds the category last passed to SelectCategory, even when no item matched, so that
		/// Load can apply it again.
		/// </summary>
		private NewsgroupList.Category pendingCategory = null;
		private GroupCategoriesChangedHandler categoriesChangedHandler = null;
		/// <summary>
		/// MouseDown uses this to ignore a second press on the same item within half a second.
		/// </summary>
		private DateTime lastSelectionTime = DateTime.Now;

		/// <summary>
		/// Raised only for selections made with the mouse, not for SelectCategory or the
		/// SelectedCategory setter.
		/// </summary>
		public EventHandler OnSelectedCategoryChanged;

		private System.ComponentModel.IContainer components = null;
		private TableString table;

		/// <summary>
		/// constructor.
		/// </summary>
		public SystemCategoriesControl()
		{
			InitializeComponent();
			// Double buffering and painting everything in WM_PAINT reduce flicker from the
			// Invalidate calls made on mouse moves.
			this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
			this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			// Items are loaded here, before Load, so SelectCategory can match them right away.
			InitCategories();
		}

		/// <summary>
		/// the selected category
		/// </summary>
		public NewsgroupList.Category SelectedCategory {
			get {
				return selectedItem == null ? null : selectedItem.Category;
			}
			set {
				SelectCategory(value);
			}
		}

		private void SystemCategoriesControl_Paint(object sender, PaintEventArgs e) {
			if (this.DesignMode) {
				e.Graphics.Clear(Color.White);
				return;
			}
			base.OnPaintBackground(e);
			e.Graphics.DrawRectangle(Pens.DarkGray, 0, 0, this.Width - 1, this.Height - 1);

			Font font = this.Font;
			for (int i = 0; i < items.Count; i++) {
				int column = i % 3;
				int row = i / 3;
				Item item = items[i];
				bool isSelected = selectedItem != null && item == selectedItem;
				bool isOver = overItem != null && item == overItem && !(item == selectedItem);

				if (item.Image != null) {
					// For example, the fifth item (i = 4) is in column 1, row 1, so with the
					// defaults x = 32 + 78 + OffsetX and y = 32 + 55 = 87.
					int x = 32 + column * 78 + item.OffsetX;
					int y = OffsetY + row * ElementHeight;
					// Items without an image keep their previous rectangle, which starts out
					// empty.
					item.AreaImage = new Rectangle(x, y, item.Image.Width, item.Image.Height);
					e.Graphics.DrawImage(item.Image, x, y);
				}

				if (StringUtil.IsNotEmpty(item.Text) && item.Image != null) {
					int textWidth = GraphicsUtil.MeasureString(e.Graphics, font, item.Text);
					// Centres the caption under the image. For an image spanning 110 to 142 and a
					// text width of 40, textX = (110 + 142 - 40) / 2 = 106.
					int textX = (item.AreaImage.Left + item.AreaImage.Right - textWidth) / 2;
					int textY = item.AreaImage.Top + item.Image.Height;
					item.AreaText = new Rectangle(textX, textY, textWidth, font.Height);

					int border = 1;
					// The fill extends one pixel beyond the text area on every side.
					Rectangle highlight = new Rectangle(item.AreaText.Left - border, item.AreaText.Top - border, item.AreaText.Width + border * 2, item.AreaText.Height + border * 2);
					// isOver is already false for the selected item, so the selected item gets the
					// blue fill.
					if (isOver) {
						using (Brush brush = new SolidBrush(Color.FromArgb(220, 220, 220))) {
							e.Graphics.FillRectangle(brush, highlight);
						}
					} else if (isSelected) {
						using (Brush brush = new SolidBrush(Color.FromArgb(114, 141, 209))) {
							e.Graphics.FillRectangle(brush, highlight);
						}
					}

					AppLog.Trace("SystemCategoriesControl", "font: " + font);
					// White text sits on the blue selection fill; all other captions are black.
					e.Graphics.DrawString(item.Text, font, !isSelected ? Brushes.Black : Brushes.White, (float)textX, (float)textY);
				}
			}
		}

		/// <summary>
		/// returns the height needed to display all categories
		/// </summary>
		public int GetPreferredHeight() {
			// Rounds up to whole rows of three. Four items give (4 + 2) / 3 = 2 rows, so the
			// height is 32 + 2 * 55 = 142; zero items give OffsetY alone.
			int rows = (items.Count + 2) / 3;
			return OffsetY + rows * ElementHeight;
		}

		private void SystemCategoriesControl_Load(object sender, EventArgs e) {
			if (!this.DesignMode) {
				registerEvents();

				Table<string>.Column column = table.AddColumn("icon", "", 20);
				column.CanResize = false;
				column.CanSort = false;
				column.CanMove = false;
				column.MaxWidth = 20;

				column = table.AddColumn("", resources["columnCategory.Text"], 100);
				column.CanResize = false;
				column.CanSort = false;
				column.CanMove = false;

				// Sizes the table to show only its header plus three pixels.
				table.Height = table.HeaderHeight + 3;

				// Applies a category that was set before the control loaded.
				if (pendingCategory != null) {
					SelectCategory(pendingCategory);
				}
			}
		}

		private void registerEvents() {
			categoriesChangedHandler = new GroupCategoriesChangedHandler(AppEvents_GroupCategoriesChanged);
			AppEvents.GroupCategoriesChanged += categoriesChangedHandler;
			// ParentForm is dereferenced here, so this must run once the control has a parent
			// form. The handler is removed when that form is disposed.
			this.ParentForm.Disposed += new EventHandler(ParentForm_Disposed);
		}

		/// <summary>
		/// loads the system categories
		/// </summary>
		public void InitCategories() {
			AppLog.Trace("SystemCategoriesControl", "InitCategories");
			AppLog.Trace("SystemCategoriesControl", Environment.StackTrace);

			// Rebuilding makes the old selectedItem stale; reloadCategories selects again by
			// category afterwards.
			items.Clear();
			foreach (SystemCategory category in SystemCategory.GetAll()) {
				AppLog.Trace("SystemCategoriesControl", "category: " + category.ShortName);
				items.Add(new Item(getCategoryImage(category.PresetCategory), category.ShortName, category, getImageOffset(category)));
			}
		}

		private Image getCategoryImage(PresetGroupCategory preset) {
			// Unknown IDs return null, and such items get neither an image nor a caption.
			switch (preset.ID) {
				case 11:
					return Images.BinEroticVideos;
				case 12:
					return Images.BinEroticImages;
				case 14:
					return Images.BinMusic;
				case 15:
					return Images.BinVideo;
				case 16:
					return Images.BinSoftware;
				case 17:
					return Images.BinGames;
				case 18:
					return Images.BinBooks;
				case 10:
					return Images.BinGerman;
				case 20:
					return Images.BinFrench;
				case 21:
					return Images.BinDutch;
				case 22:
					return Images.BinItalian;
				case 23:
					return Images.BinSpanish;
				case 24:
					return Images.BinEnglish;
				default:
					return null;
			}
		}

		private int getImageOffset(SystemCategory category) {
			// Only for language IDs 2, 3 and 4 do the two erotic categories get an extra
			// horizontal shift of 15 or 40 pixels.
			if (Settings.LanguageID == 2 || Settings.LanguageID == 3 || Settings.LanguageID == 4) {
				if (category == SystemCategory.BinaryEroticImage) {
					return 15;
				}
				if (category == SystemCategory.BinaryEroticVideo) {
					return 40;
				}
			}
			return 0;
		}

		private void SystemCategoriesControl_MouseMove(object sender, MouseEventArgs e) {
			AppLog.Trace("SystemCategoriesControl", "mouse x: " + e.X + " y: " + e.Y);

			Item found = null;
			foreach (Item item in items) {
				AppLog.Trace("SystemCategoriesControl", "area: " + item.AreaImage);
				// The image or caption area is tested first. Otherwise an item also matches when
				// the pointer is less than 40 pixels from its image centre.
				if (item.AreaImage.Contains(e.X, e.Y) || item.AreaText.Contains(e.X, e.Y)) {
					found = item;
					break;
				}

				int centerX = (item.AreaImage.Left + item.AreaImage.Right) / 2;
				int centerY = (item.AreaImage.Top + item.AreaImage.Bottom) / 2;
				// For example, a pointer at (120, 100) and a centre at (126, 103) give sqrt(36 +
				// 9), about 6.7, which is a match.
				double distance = Math.Sqrt((double)((e.X - centerX) * (e.X - centerX) + (e.Y - centerY) * (e.Y - centerY)));
				if (distance < 40d) {
					found = item;
					break;
				}
			}

			// Repaints only when the hovered item changes.
			if (overItem != found) {
				overItem = found;
				this.Invalidate();
			}
		}

		private void SystemCategoriesControl_MouseDown(object sender, MouseEventArgs e) {
			bool changed = false;
			if (overItem != null) {
				// A second press on the selected item within half a second only clears the hover.
				// A later press selects it again and raises the event.
				if (selectedItem == overItem) {
					// ignore repeated clicks on the selected item
					if ((DateTime.Now - lastSelectionTime).TotalSeconds < 0.5) {
						overItem = null;
						this.Invalidate();
						return;
					}
				}
				lastSelectionTime = DateTime.Now;
				selectedItem = overItem;
				changed = true;
				overItem = null;
				this.Invalidate();
			}

			if (changed && OnSelectedCategoryChanged != null) {
				OnSelectedCategoryChanged(this, EventArgs.Empty);
			}
		}

		private void SystemCategoriesControl_MouseLeave(object sender, EventArgs e) {
			if (overItem != null) {
				overItem = null;
				this.Invalidate();
			}
		}

		/// <summary>
		/// selects the item of the given category
		/// </summary>
		public void SelectCategory(NewsgroupList.Category category) {
			// Stored even when nothing matches, so Load still tries this category.
			pendingCategory = category;
			Item found = null;
			if (category != null) {
				foreach (Item item in items) {
					if (item.Category == category) {
						found = item;
						break;
					}
				}
			}
			selectedItem = found;
			this.Invalidate();
		}

		private void AppEvents_GroupCategoriesChanged() {
			// Queues the rebuild on the main thread and returns without waiting for it.
			ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(reloadCategories));
		}

		private void ParentForm_Disposed(object sender, EventArgs e) {
			if (categoriesChangedHandler != null) {
				AppEvents.GroupCategoriesChanged -= categoriesChangedHandler;
			}
		}

		private void reloadCategories() {
			// Captures the category before InitCategories replaces the items. Selecting it again
			// here raises no OnSelectedCategoryChanged.
			NewsgroupList.Category category = SelectedCategory;
			InitCategories();
			SelectCategory(category);
			this.Invalidate();
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.table = new NntpApp.controls.TableString();
			this.SuspendLayout();
			// 
			// table
			// 
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
								| System.Windows.Forms.AnchorStyles.Right)));
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(0, 0);
			this.table.Margin = new System.Windows.Forms.Padding(0);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.table.Size = new System.Drawing.Size(277, 24);
			this.table.TabIndex = 0;
			// 
			// SystemCategoriesControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.table);
			this.Name = "SystemCategoriesControl";
			this.Size = new System.Drawing.Size(277, 197);
			this.Load += new System.EventHandler(this.SystemCategoriesControl_Load);
			this.MouseLeave += new System.EventHandler(this.SystemCategoriesControl_MouseLeave);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.SystemCategoriesControl_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SystemCategoriesControl_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SystemCategoriesControl_MouseDown);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// a displayed category
		/// </summary>
		public class Item {
			public Image Image;
			public string Text;
			/// <summary>
			/// Set by Paint and empty until the item is first drawn.
			/// </summary>
			public Rectangle AreaImage = Rectangle.Empty;
			public Rectangle AreaText = Rectangle.Empty;
			public NewsgroupList.Category Category;
			/// <summary>
			/// Extra horizontal shift, taken from getImageOffset, added to the column position.
			/// </summary>
			public int OffsetX = 0;

			public Item(Image image, string text, NewsgroupList.Category category, int offsetX) {
				Image = image;
				Text = text;
				Category = category;
				OffsetX = offsetX;
			}
		}
	}

}
