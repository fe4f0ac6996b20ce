/*
 * Shows the system newsgroup categories as an owner-drawn grid of icons with centered labels,
 * three slots per row, and lets the user pick one. InitCategories builds the items from
 * SystemCategory.GetAll. The Paint handler lays out each item and stores its image and label
 * rectangles, and the mouse handlers hit-test those stored rectangles, so hover and selection work
 * only for items that have been painted at least once. A selection set before Load is kept in
 * selectOnLoad and applied again there. When AppEvents.GroupCategoriesChanged triggers a rebuild,
 * the current category stays selected if it still exists.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.tracking;
using NntpApp.util;
using System.Collections.Generic;

namespace NntpApp.controls
{
	public class SystemCategoriesControl : TrackableUserControl
	{
		/// <summary>
		/// Rebuilt as a whole by InitCategories. Its order is the grid order, and it is also the
		/// priority order when several items are near the pointer.
		/// </summary>
		public List<Item> items = new List<Item>();
        /// <summary>
        /// Top of the first grid row in pixels. GetPreferredHeight uses the same value, so the
        /// measured height matches the painted layout.
        /// </summary>
        public int OffsetY = 32;
        /// <summary>
        /// Row pitch of the grid. Columns use a fixed pitch of 78 in the Paint handler.
        /// </summary>
        public int ElementHeight = 55;
        public Item selectedItem = null;
        /// <summary>
        /// overItem is the hovered item. A click or mouse leave clears it, so the selected item is
        /// painted with the selection color rather than the hover color.
        /// </summary>
        public Item overItem = null;
        /// <summary>
        /// Time of the last click on a hovered item. MouseDown uses it to swallow a second click on
        /// the same selection within half a second.
        /// </summary>
        private DateTime lastClick = DateTime.Now;
        /// <summary>
        /// Last category passed to SelectCategory. Load applies it again once the control is
        /// loaded.
        /// </summary>
        private NewsgroupList.Category selectOnLoad = null;

        /// <summary>
        /// Kept in a field so the same delegate can be removed from
        /// AppEvents.GroupCategoriesChanged when the parent form is disposed.
        /// </summary>
        private GroupCategoriesChangedHandler myChangedHandler = null;
        public static XResource resources = new XResource("Newsgroup Tab");

		/// <summary>
		/// One grid cell. AreaImage and AreaText start empty, the Paint handler fills them in, and
		/// MouseMove reads them for hit-testing.
		/// </summary>
		public class Item
		{
			public Image Image;
			public string Text;
			public NewsgroupList.Category Category;
            /// <summary>
            /// Extra horizontal shift in pixels, added to the item's column position. It comes from
            /// GetIconOffset.
            /// </summary>
            public int OffsetX;

			public Rectangle AreaImage = Rectangle.Empty;
			public Rectangle AreaText = Rectangle.Empty;

			public Item(Image image, string text, NewsgroupList.Category category, int offsetX)
			{
				Image = image;
				Text = text;
				Category = category;
                OffsetX = offsetX;
			}
		}

        /// <summary>
        /// Raised by MouseDown after a click on a hovered item. Setting SelectedCategory does not
        /// raise it.
        /// </summary>
        public EventHandler OnSelectedCategoryChanged;



        public SystemCategoriesControl()
        {
            InitializeComponent();

            BackColor = WinUtil.ColorTableBackground;

            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);	// no flicker
            SetStyle(ControlStyles.UserPaint, true);

            // Items exist from construction on, so the first paint can lay them out even before
            // Load runs.
            InitCategories();
		}

        public NewsgroupList.Category SelectedCategory
        {
            get { return selectedItem == null ? null : selectedItem.Category; }
            // Goes through SelectCategory, which also records the value for Load and clears the
            // selection when no item holds the category.
            set { SelectCategory(value); }
        }


		private void SystemCategoriesControl_Paint(object sender, PaintEventArgs e)
		{
			// Last drawn label rectangle, grown by one pixel on each side. An item whose label
			// would overlap it is pushed to the next slot.
			Rectangle lastTextArea = Rectangle.Empty;

			if (DesignMode)
			{
				e.Graphics.Clear(Color.White);
				return;
			}
			OnPaintBackground(e);

			if (base.BorderStyle != BorderStyle.None)
			{
				e.Graphics.DrawRectangle(Pens.DarkGray, 0, 0, Width - 1, Height - 1);
			}

			// Draw Icons
			Font font = Font;
			int startx = 0;
			int starty = 0;

			// Grid slot for the next attempt: indexx is the column from 0 to 2 and indexy the row.
			// It advances once per attempt, not once per item.
			int indexx = 0;
			int indexy = 0;

			for (int i = 0; i < items.Count; i++)
			{
				Rectangle textArea = Rectangle.Empty;

				// Tries the current item in successive slots. The loop ends when the label
				// rectangle stays empty (no image or no text) or when the label was drawn, because
				// drawing sets lastTextArea equal to textArea.
				do
				{
					Item item = items[i];

					bool sel = selectedItem != null && item == selectedItem;
					bool over = overItem != null && item == overItem && item != selectedItem;

					if (item.Image != null)
					{
                        // For item index 4 with no offset, the slot is column 1, row 1. With the
                        // default OffsetY and ElementHeight, startx = 32 + 78 = 110 and starty =
                        // 32 + 55 = 87.
                        startx = 32 + indexx * 78 + item.OffsetX;
						starty = OffsetY + indexy * ElementHeight;

						item.AreaImage = new Rectangle(startx, starty, item.Image.Width, item.Image.Height);
					}

					if (StringUtil.IsNotEmpty(item.Text) && item.Image != null)
					{
						int width = GraphicsUtil.MeasureString(e.Graphics, font, item.Text);
						// Centers the label under the image. An image spanning x 32 to 64 with a
						// 50 px label gives x = (32 + 64 - 50) / 2 = 23.
						int x = (item.AreaImage.Left + item.AreaImage.Right - width) / 2;
						int y = item.AreaImage.Top + item.Image.Height;

                        item.AreaText = new Rectangle(x, y, width, font.Height);

                        int blowup = 1;

                        // Grows the label by one pixel on each side: a 40 x 13 label at (100, 80)
                        // becomes 42 x 15 at (99, 79). The result is both the highlight fill area
                        // and the rectangle used for the overlap test.
                        textArea = new Rectangle(item.AreaText.Left - blowup, item.AreaText.Top - blowup, item.AreaText.Width + blowup * 2, item.AreaText.Height + blowup * 2);
                        if (!lastTextArea.IntersectsWith(textArea))
						{
                            if (over)
                            {
                                using (Brush brush = new SolidBrush(Color.FromArgb(220, 220, 220)))
                                {
                                    e.Graphics.FillRectangle(brush, textArea);
                                }
                            }
                            else if (sel)
                            {
                                using (Brush brush = new SolidBrush(PlatformSpecificNntpApp.Instance.GetListItemHighlightColor(Focused)))
                                {
                                    e.Graphics.FillRectangle(brush, textArea);
                                }
                            }

							// The image and label are drawn only here, after the overlap test
							// passes.
							e.Graphics.DrawImage(item.Image, startx, starty);
							e.Graphics.DrawString(item.Text, font, sel ? Brushes.White : Brushes.Black, x, y);

							lastTextArea = textArea;
						}
					}

					indexx++;
					if (indexx > 2)
					{
						indexx = 0;
						indexy++;
					}
				} while (textArea != Rectangle.Empty && textArea != lastTextArea);
			}
		}

		public int GetPreferredHeight()
		{
			// Rows are rounded up for three columns. Seven items give (7 + 2) / 3 = 3 rows, so the
			// height is 32 + 3 * 55 = 197.
			int cnt = ((items.Count + 2) / 3);
            return OffsetY + cnt * ElementHeight;
		}

		#region AI Code

		#region Events: DesignMode, SetFont, SetCategory, etc.
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private TableString tableHeader;


        private void SystemCategoriesControl_Load(object sender, EventArgs e)
		{
			// In the designer, no event subscription or header columns are set up.
			if (DesignMode)	return;

            InitCategoryChangedEvent();

			// Two fixed header columns: a 20 px icon column and a 200 px title column. Neither can
			// be resized, sorted or moved.
			TableString.Column col = tableHeader.AddColumn("icon", string.Empty, 20);
			col.CanResize = false;
			col.CanSort = false;
			col.CanMove = false;
			col.MaxWidth = 20;

			col = tableHeader.AddColumn(string.Empty, resources["category_title"], 200);
			col.CanResize = false;
			col.CanSort = false;
			col.CanMove = false;

            // With the designer HeaderHeight of 18, the header becomes 21 px tall.
            tableHeader.Height = tableHeader.HeaderHeight + 3;

            if (selectOnLoad != null)
            {
                SelectCategory(selectOnLoad);
            }
		}

        private void InitCategoryChangedEvent()
        {
            // The rebuild is queued to the main thread without waiting. It remembers the selected
            // category, rebuilds the items and selects the same category again. The selection
            // becomes null if that category is gone.
            myChangedHandler = delegate()
            {
                ThreadUtilWindows.RunInMainThreadNoWait(delegate
                {
                    NewsgroupList.Category lastCategory = this.SelectedCategory;

                    InitCategories();
                    SelectCategory(lastCategory);

                    Invalidate();
                });
            };
            AppEvents.GroupCategoriesChanged += myChangedHandler;

            // Needs ParentForm to be set when Load runs. The subscription lasts until that form is
            // disposed, not until this control is disposed.
            ParentForm.Disposed += delegate(object sender, EventArgs e)
            {
                if (myChangedHandler != null)
                {
                    AppEvents.GroupCategoriesChanged -= myChangedHandler;
                }
            };
        }

		
		public void InitCategories()
		{
            AppLog.Trace("systemcats", "SystemCategoriesControl.InitCategories");
            AppLog.Trace("systemcats", Environment.StackTrace);

			// New items start with empty areas, so hit-testing finds nothing until the next paint
			// lays them out.
			items.Clear();

            foreach (SystemCategory cat in SystemCategory.GetAll())
			{
                AppLog.Trace("systemcats", "add item " + cat.ShortName);

                // The category object is stored so that SelectCategory and the change handler can
                // match items with ==.
                items.Add(new Item(GetIcon(cat.PresetCategory), cat.ShortName, cat, GetIconOffset(cat)));
			}
		}


		/// <summary>
		/// Override this method for custom Icons.
		/// </summary>
		/// <param name="pr">PresetGroupCategory of current column</param>
		/// <returns></returns>
		public virtual Image GetIcon(PresetGroupCategory pr)
		{
			// Any ID not listed returns null. Such an item still takes a grid slot in Paint but
			// gets no drawn image or label.
			switch (pr.ID)
			{
				case 11 : return Images.BinEroticVideos;
				case 12 : return Images.BinEroticImages;
				case 14 : return Images.BinMusic;
				case 15 : return Images.BinVideo;
				case 16 : return Images.BinSoftware;
				case 17 : return Images.BinGames;
				case 18 : return Images.BinBooks;
				case 10 : return Images.BinGerman;
				case 20 : return Images.BinFrench;
				case 21 : return Images.BinDutch;
				case 22 : return Images.BinItalian;
				case 23 : return Images.BinSpanish;
				case 24 : return Images.BinEnglish;
			}
			return null;
        }

        private int GetIconOffset(SystemCategory cat)
        {
            // For these three language IDs, two categories are shifted right by 15 and 40 pixels.
            // Every other case gets 0.
            if (Settings.LanguageID == 2 || Settings.LanguageID == 3 || Settings.LanguageID == 4)
            {
                if (cat == SystemCategory.BinaryEroticImage)
                {
                    return 15;
                }
                if (cat == SystemCategory.BinaryEroticVideo)
                {
                    return 40;
                }
            }
            return 0;
        }
		#endregion


        private void SystemCategoriesControl_MouseMove(object sender, MouseEventArgs e)
        {
            AppLog.Trace("systemcats", "SystemCat_MouseMove " + e.X + ", " + e.Y);

            Item nOverItem = null;
            // Besides the image and label rectangles, a pointer closer than R = 40 px to the image
            // center also counts as a hit. A center at (48, 48) and a pointer at (72, 80) are
            // exactly 40 px apart, which is not less than R, so that is a miss.
            int R = 40;
            // The first matching item in list order wins.
            foreach (Item item in items)
            {
                AppLog.Trace("systemcats", "AreaImage " + item.AreaImage);

                if (item.AreaImage.Contains(e.X, e.Y) || item.AreaText.Contains(e.X, e.Y))
                {
                    nOverItem = item;
                    break;
                }
                else
                {
                    int X = (item.AreaImage.Left + item.AreaImage.Right) / 2;
                    int Y = (item.AreaImage.Top + item.AreaImage.Bottom) / 2;
                    double ABS = Math.Sqrt((e.X - X) * (e.X - X) + (e.Y - Y) * (e.Y - Y));
                    if (ABS < R)
                    {
                        nOverItem = item;
                        break;
                    }
                }
            }
            // Repaints only when the hovered item actually changes.
            if (overItem != nOverItem)
            {
                overItem = nOverItem;
                Invalidate();
            }
        }

        private void SystemCategoriesControl_MouseDown(object sender, MouseEventArgs e)
        {
            bool changed = false;

            if (overItem != null)
            {
                // A second click on the current selection within 0.5 s only clears hover and
                // returns. It skips the tracking log and the change event.
                if (selectedItem == overItem)
                {
                    // Doppelklick abfangen
                    if ((DateTime.Now - lastClick).TotalSeconds < 0.5)
                    {
                        overItem = null;
                        this.Invalidate();
                        return;
                    }
                }

                lastClick = DateTime.Now;
                selectedItem = overItem;
                // Set for any click on a hovered item, including a repeat click on the current
                // selection after the half-second window.
                changed = true;

                overItem = null;
                this.Invalidate();
            }
            // Logged for every click that passes the early return, even when no item was hovered,
            // together with the current selection.
            TrackingManager.Instance.Log(TrackingEntryType.Click, this, selectedItem);

            if (changed && OnSelectedCategoryChanged != null)
            {
                OnSelectedCategoryChanged(this, EventArgs.Empty);
            }
        }


        private void SystemCategoriesControl_MouseLeave(object sender, EventArgs e)
        {
            if (overItem != null)
            {
                overItem = null;
                Invalidate();
            }
        }

        private void SelectCategory(NewsgroupList.Category category)
        {
            // Stored even when null, so Load applies whatever was requested last.
            selectOnLoad = category;

            Item newSelection = null;

            if (category != null)
            {
                foreach (Item item in items)
                {
                    if (item.Category == category)
                    {
                        newSelection = item;
                        break;
                    }
                }
            }

            // No match, or a null category, clears the selection. OnSelectedCategoryChanged is not
            // raised here.
            selectedItem = newSelection;

            Invalidate();
        }

		#region Component Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableHeader = new TableString();
			this.SuspendLayout();
			// 
			// tableHeader
			// 
			this.tableHeader.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right)));
            this.tableHeader.BackColor = SystemColors.Control;
			this.tableHeader.CanChangeSelection = true;
            this.tableHeader.Font = new Font("Microsoft Sans Serif", 8.25F);
            this.tableHeader.HeaderHeight = 18;
            this.tableHeader.ItemHeight = 16;
			this.tableHeader.Location = new Point(0, 0);
			this.tableHeader.Margin = new Padding(0, 0, 0, 0);
			this.tableHeader.Name = "tableHeader";
			this.tableHeader.ScrollBarAlwaysVisible = false;
			this.tableHeader.SelectionMode = SelectionMode.One;
            this.tableHeader.Size = new Size(277, 24);
			this.tableHeader.TabIndex = 0;
			// 
			// ServerCategoriesControl
			// 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLight;
            this.Controls.Add(this.tableHeader);
			this.Name = "ServerCategoriesControl";
            this.Size = new Size(277, 197);
            this.Load += new System.EventHandler(this.SystemCategoriesControl_Load);
            this.MouseLeave += new System.EventHandler(this.SystemCategoriesControl_MouseLeave);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SystemCategoriesControl_Paint);
            this.MouseMove += new MouseEventHandler(SystemCategoriesControl_MouseMove);
            this.MouseDown += new MouseEventHandler(SystemCategoriesControl_MouseDown);
            this.ResumeLayout(false);
        }
		#endregion

	

		#endregion
	}
}
