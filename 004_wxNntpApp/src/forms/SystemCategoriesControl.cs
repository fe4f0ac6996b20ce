/*
 * Customizes the wx rendering of NntpApp.forms.SystemCategoriesControl. It draws a two-part table
 * header, then lays the control's items out in a grid of three columns, each with an image above
 * centered text, and highlights hovered and selected items. BeforeCreateControl must run first,
 * because it stores the control in scc, sets the grid spacing and hooks form activation. Paint
 * then computes and stores each item's AreaImage and AreaText while drawing. Layout sizes the
 * widget from the control's preferred height.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;

using NntpApp.nntp;
using NntpApp.util;
using NntpApp.util.io;

namespace wxNntpApp.forms
{
	[Customization(typeof(NntpApp.forms.SystemCategoriesControl))]
	public class SystemCategoriesControl : IPaint, ILayout, IBeforeCreateControl {
		
		public SystemCategoriesControl()
		{
		}
		
		
		public void BeforeCreateControl(Control Control)
		{
			// Paint and Layout both read this field, and Layout does nothing while it is null.
			scc = Control as NntpApp.forms.SystemCategoriesControl;
			Control.RequiresMinHeight();
			Control.ApplyBackColor = true;
			Control.FontMapping = false;
			scc.OffsetY = 22;
			scc.ElementHeight = 50;
			
			AppLog.Trace("systemcats", "set font to " + Control.Font);
			
			(Control.TopLevelControl as Form).Activated += delegate
			{
				active = true;
				Control.WxWidgetsControl.Refresh();
			};
			
			(Control.TopLevelControl as Form).Deactivate += delegate
			{
				active = false;
				Control.WxWidgetsControl.Refresh();
			};
			
			// Paint draws the headers itself, so the child named tableHeader is removed.
			Control tableHeader = Control.FindControl("tableHeader");
			Control.Controls.Remove(tableHeader);
		}
		
		public void Paint(Control Control, wx.DC Dc)
		{
			Dc.Pen = active ? wx.GDIPens.wxGREY_PEN : wx.GDIPens.wxLIGHT_GREY_PEN;
			Dc.Pen = wx.GDIPens.wxTRANSPARENT_PEN;
			Dc.DrawRectangle(0, 0, Control.Width, Control.Height);
			
			Dc.Font = Control.WxWidgetsControl.Font;
			
			int titleWidth = 25;
			
			Rectangle rec = new Rectangle(0, 0, titleWidth, 30);
			wx.Apple.DrawTableColumnHeader(Dc as wx.WindowDC, rec, "", this.active);
			
			// Starting at titleWidth-1 makes the two header cells share one pixel column.
			rec = new Rectangle(titleWidth-1, 0, Control.Width, 30);
			wx.Apple.DrawTableColumnHeader(Dc as wx.WindowDC, rec, NntpApp.forms.SystemCategoriesControl.resources["category_title"], this.active);
			
			wx.Brush areaColour = new wx.Brush(new wx.Colour(220,220,220));
			wx.Brush selectedAreaColour = new wx.Brush(wx.SystemSettings.GetColour(wx.SystemColour.wxSYS_COLOUR_HIGHLIGHT));
			
			Rectangle lastArea = Rectangle.Empty;
			
			int col = 0;
			int row = 0;
			int x = 0;
			int y = 0;
			
			for (int i = 0; i < scc.items.Count; i++) {
				Rectangle area = Rectangle.Empty;
				// If an item's text area overlaps the last drawn area without equalling it,
				// nothing is drawn, col advances and the same item is tried again in the next
				// cell. The loop ends once the item is drawn or has no text area.
				do {
					NntpApp.forms.SystemCategoriesControl.Item item = scc.items[i];
					bool isSelected = scc.selectedItem != null && item == scc.selectedItem;
					bool isOver = scc.overItem != null && item == scc.overItem && item != scc.selectedItem;
					
					if (item.Image != null) {
						// Cells are 78 wide and start at x 32. For example, col 1, row 2 and
						// OffsetX 0 give x 110, and with OffsetY 22 and ElementHeight 50 they give
						// y 122.
						x = 32 + col * 78 + item.OffsetX;
						y = scc.OffsetY + (row * scc.ElementHeight);
						item.AreaImage = new Rectangle(x, y, item.Image.Width, item.Image.Height);
					}
					
					if (StringUtil.IsNotEmpty(item.Text) && item.Image != null) {
						int textWidth = 0;
						int textHeight = 0;
						Dc.GetTextExtent(item.Text, out textWidth, out textHeight);
						
						// Centers the text under the image: Left 110, Right 142 and text width 40
						// give textX 106.
						int textX = (item.AreaImage.Left + item.AreaImage.Right - textWidth) / 2;
						int textY = item.AreaImage.Top + item.Image.Height;
						
						item.AreaText = new Rectangle(textX, textY, textWidth, textHeight);
						
						int padding = 1;
						area = new Rectangle(item.AreaText.Left - padding,
							item.AreaText.Top - padding,
							item.AreaText.Width + (padding*2),
							item.AreaText.Height + (padding*2));
						
						if (!lastArea.IntersectsWith(area)) {
							Dc.DrawBitmap(ImageHelper.ConvertToBitmap(item.Image), x, y);
							
							Dc.Pen = wx.GDIPens.wxTRANSPARENT_PEN;
							
							if (isOver) {
								Dc.Brush = areaColour;
								Dc.DrawRectangle(area);
							} else if (isSelected) {
								Dc.Brush = selectedAreaColour;
								Dc.DrawRectangle(area);
							}
							
							Dc.TextForeground = wx.Colour.wxBLACK;
							
							Dc.DrawText(item.Text, textX, textY);
							// Recording the drawn area ends the do loop and becomes the reference
							// for the next overlap check.
							lastArea = area;
						}
					}
					col++;
					
					if (col > 2) {
						col = 0;
						row++;
					}
				} while (area != Rectangle.Empty && area != lastArea);
			}
		}
		
		public void Layout(Control Control)
		{
			if (this.scc != null && this.scc.CanWxWidgetsControlBeUsed) {
				// A width of -1 leaves the width at its default, so only the height is pinned.
				scc.WxWidgetsControl.MinSize = new Size(-1, scc.GetPreferredHeight());
			}
		}
		
		#region Attributes
		
		private bool active;
		private NntpApp.forms.SystemCategoriesControl scc;
		
		#endregion
	}
}
