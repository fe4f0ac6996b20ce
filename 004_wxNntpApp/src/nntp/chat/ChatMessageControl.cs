/*
 * Customizes the chat message view. Before creation it keeps a reference to the control, sets its
 * fonts and highlight colour, and subscribes to two paint events of the inner layoutControl.
 * Layout lets that layoutControl fill the control. The background handler paints either plain
 * white or a background image scaled to the control's size, and the overlay handler draws a light
 * gray vertical line. Both handlers return early until BeforeCreateControl has stored the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms.Customization;
using NntpApp;
using NntpApp.controls;
using NntpApp.nntp.chat;
using NntpApp.util.layout;
using wx;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;

namespace wxNntpApp.nntp.chat
{
	[CustomizationAttribute(typeof(NntpApp.nntp.chat.ChatMessageControl))]
	public class ChatMessageControl : ILayout, IBeforeCreateControl
	{
		#region Overrides of ILayout
		private NntpApp.nntp.chat.ChatMessageControl TheControl { get; set; }

		public void BeforeCreateControl(System.Windows.Forms.Control Control)
		{
			TheControl = (NntpApp.nntp.chat.ChatMessageControl) Control;
			((LayoutControl) Control.Controls["layoutControl"]).WxWidgetsPaintBackground += new LayoutControl.WxWidgetsPaintEventHandler(PaintBackground);
			((LayoutControl) Control.Controls["layoutControl"]).WxWidgetsAddPaint += new LayoutControl.WxWidgetsPaintEventHandler(AddPaint);

			// Text uses 12-point Arial with an underlined variant derived from the same font, and
			// dates use 10-point Arial.
			Font font = new Font("Arial", 12, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
			TheControl.FontText = font;
			TheControl.FontTextUnderline = new Font(font, FontStyle.Underline);
			TheControl.FontDate = new Font("Arial", 10, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
			TheControl.ColorHighlight = Color.FromArgb(152, 183, 250);
		}
		public void Layout(System.Windows.Forms.Control Control)
		{
			wx.Sizer sizer = Control.WxWidgetsControl.Sizer;
			sizer.Add(Control.Controls["layoutControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND);
		}
		private void PaintBackground(LayoutControl Control)
		{
			if (TheControl == null)
			{
				return;
			}
			DC dc = Control.Context.Dc;
			if (TheControl.WhiteBackground)
			{
				dc.Background = BrushList.TheBrushList.FindOrCreateBrush(Colour.wxWHITE, FillStyle.wxSOLID);
				dc.Clear();
			}
			else
			{
				// draw chat message background
				wx.Bitmap bitmap = System.Windows.Forms.ImageHelper.ConvertToBitmap(Images.BackgroundChat);
				// The image is rescaled only when its size differs from the control's, so the
				// drawn bitmap matches the control's size exactly.
				if (bitmap.Width != Control.Width || bitmap.Height != Control.Height)
				{
					wx.Image image = bitmap.ConvertToImage();
					image = image.Rescale(Control.Width, Control.Height);
					bitmap = new wx.Bitmap(image);
				}
				dc.DrawBitmap(bitmap, 0, 0);
			}
		}
		/// <summary>
		/// Draws additional stuff on top of everything
		/// </summary>
		private void AddPaint(LayoutControl Control)
		{
			if (TheControl == null)
			{
				return;
			}
			DC dc = Control.Context.Dc;

			// draw aligning line
			int lineX = 120 + Control.AutoScrollPosition.X;
			int top = 0 + Control.AutoScrollPosition.Y;
			// The line runs to the larger of the visible height and the scrollable content height,
			// so it spans the whole content.
			int bottom = Math.Max(Control.Height, Control.AutoScrollMinSize.Height) + Control.AutoScrollPosition.Y;
			dc.Pen = PenList.ThePenList.FindOrCreatePen(Colour.FindOrCreateColour(Color.LightGray));
			dc.DrawLine(lineX, top, lineX, bottom);
		}
		#endregion
	}
}
