/*
 * Customizes the wx rendering of the system categories control. BeforeCreateControl caches the
 * control in scc, sets its row metrics and keeps the table header as wide as the control.
 * AfterCreateControl and Layout set a minimum height from GetPreferredHeight, and Paint draws
 * items in a three-column grid of images with highlighted captions underneath. AfterCreateControl
 * and Paint use scc unchecked, so BeforeCreateControl must run first.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;
using NntpApp.nntp;
using NntpApp.resources;
using NntpApp.util;

namespace wxNntpApp.controls
{
	[Customization(typeof(NntpApp.controls.SystemCategoriesControl))]
	public class SystemCategoriesControl : IBeforeCreateControl, IAfterCreateControl, ILayout
	{
		NntpApp.controls.SystemCategoriesControl scc;

		public SystemCategoriesControl()
		{
			
		}

		public void BeforeCreateControl (Control Control)
		{
			scc = Control as NntpApp.controls.SystemCategoriesControl;

			Control.RequiresMinHeight();
			Control.ApplyBackColor = true;
			
			Control.FontMapping = false;

			// Paint places row y at OffsetY + y * ElementHeight, so the second row starts at 22 +
			// 50 = 72.
			scc.OffsetY = 22;
			scc.ElementHeight = 50;

			AppLog.Trace("systemcats", "set font to " + Control.Font);

			Control tableHeader = Control.FindControl("tableHeader");
			scc.Resize += delegate(object sender, EventArgs e)
			{
				tableHeader.Width = scc.Width;
				scc.Invalidate();
			};
			
			((UserControl)tableHeader).BorderStyle = BorderStyle.None;
		}

		public void AfterCreateControl(Control Control)
		{
			scc.WxWidgetsControl.MinSize = new Size(-1, scc.GetPreferredHeight());
			scc.WXSizeMightHaveChanged();
		}

		public void Paint (Control Control, DC Dc)
		{
			bool isActive = Control.WxIsActive;
			Dc.Pen = isActive ? GDIPens.wxGREY_PEN : GDIPens.wxLIGHT_GREY_PEN;
			Dc.Pen = GDIPens.wxTRANSPARENT_PEN;
			Dc.DrawRectangle(0, 0, Control.Width, Control.Height);

			Dc.Font = Control.WxWidgetsControl.Font;
			
			Color itemHoverColor=Color.FromArgb(220, 220, 220);
			
			Color outerColor, innerColor;

			Rectangle previousItemRectangle = Rectangle.Empty;

			int posx = 0, posy = 0, x = 0, y = 0;

			for (int itemInd = 0; itemInd < scc.items.Count; itemInd++)
			{
				Rectangle itemImageRectangle = Rectangle.Empty;
					

				// If a caption box overlaps the one drawn last, nothing is drawn and the body
				// repeats for the same item in the next cell; the loop ends once the item is
				// drawn, so both rectangles match, or when it has no caption box.
				do
				{
					NntpApp.controls.SystemCategoriesControl.Item item = scc.items[itemInd];
					bool isOver = scc.selectedItem != null && item == scc.selectedItem;
					bool isHigh = scc.overItem != null && item == scc.overItem && item != scc.selectedItem;

					PlatformSpecificNntpApp.Instance.GetListItemHighlightColors(
						Color.Black,
						Color.Transparent,
						isHigh && !isOver ? itemHoverColor : Color.Empty,
						Control.WxIsActive,
						isHigh || isOver,
						out outerColor,
						out innerColor);

					if (item.Image != null)
					{
						// Cells are 78 wide after a 32-pixel left margin: column 2 starts at 32 +
						// 2 * 78 = 188, plus the item's OffsetX.
						posx = 32 + x * 78 + item.OffsetX;
						posy = scc.OffsetY + y * scc.ElementHeight;

						item.AreaImage = new Rectangle(posx, posy, item.Image.Width, item.Image.Height);
					}

					if (StringUtil.IsNotEmpty(item.Text) && item.Image != null)
					{
						int textWidth = 0, textHeight = 0;
						Dc.GetTextExtent(item.Text, out textWidth, out textHeight);

						// Centers the caption under the image: an image spanning 32 to 80 and text
						// 60 wide give (32 + 80 - 60) / 2 = 26.
						int posTextX = (item.AreaImage.Left + item.AreaImage.Right - textWidth) / 2;
						int posTextY = item.AreaImage.Top + item.Image.Height;

						item.AreaText = new Rectangle(posTextX, posTextY, textWidth, textHeight);

						int padding = 1;
						itemImageRectangle = new Rectangle(item.AreaText.Left - padding, item.AreaText.Top - padding,
							item.AreaText.Width + (padding * 2), item.AreaText.Height + (padding * 2));
						if (!previousItemRectangle.IntersectsWith(itemImageRectangle))
						{
							Dc.DrawBitmap(ImageHelper.ConvertToBitmap(item.Image),
								posx, posy, true);

							Dc.Pen = GDIPens.wxTRANSPARENT_PEN;
							Dc.Brush = new wx.Brush(new Colour(outerColor));

							Dc.DrawRectangle(
								itemImageRectangle);

							Dc.TextForeground = new Colour(innerColor);
							Dc.DrawText(item.Text, posTextX, posTextY);

							previousItemRectangle = itemImageRectangle;
						}
					}

					x++;
					// After three columns the grid wraps to the next row.
					if (x > 2)
					{
						x = 0;
						y++;
					}
				} while (!itemImageRectangle.IsEmpty && itemImageRectangle != previousItemRectangle);
			}
		}
		
		public void Layout (Control Control)
		{
			// Skipped until scc is set and the native control is usable.
			if (scc != null && scc.CanWxWidgetsControlBeUsed)
			{
				scc.WxWidgetsControl.MinSize = new Size(-1, scc.GetPreferredHeight());
				scc.WxWidgetsControl.InvalidateBestSize();
			}
		}
	}
}
