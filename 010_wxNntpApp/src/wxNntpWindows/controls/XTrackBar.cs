/*
 * Paints the custom track bar as a 6-pixel horizontal bar, centred vertically. The bar has three
 * coloured parts: up to the current value, from there up to the available value, and the rest up
 * to the end. A two-line slider marks the value. DrawBar fills each part line by line with one
 * colour per row and draws the part's edges in its first colour.
 */
using NntpApp.controls;
using System.Drawing;
using System.Windows.Forms.Customization;
using System.Windows.Forms;

namespace wxNntpWindows.controls {
	[CustomizationAttribute(typeof (NntpApp.controls.XTrackBar))]
	public class XTrackBar: IPaint, IBeforeCreateControl {
		public XTrackBar() { }
		
		public void BeforeCreateControl(Control Control) {
			Control.RequiresMinHeight();
		}

		public void Paint(Control Control, wx.DC Dc) {
			NntpApp.controls.XTrackBar trackBar = (NntpApp.controls.XTrackBar) Control;
			int totalWidth = Control.ClientRectangle.Width;
			// Widths under 5 pixels are not painted.
			if (totalWidth < 5)
				return;
			
			int height = 6;
			int top = (Control.ClientRectangle.Height - height) / 2; 
			int left = 0;
			
			// Value and availability become fractions of the range. With a minimum of 0, a maximum
			// of 100, a value of 50, an available value of 80 and a width of 203, width = 200 *
			// 0.5 = 100 and avWidth = 162.
			double valueLeft = (double) (trackBar.value - trackBar.minimum) / (trackBar.maximum - trackBar.minimum); 
			int width = (int)((totalWidth-3) * valueLeft);
			double av = (double) (trackBar.availableValue - trackBar.minimum) / (trackBar.maximum - trackBar.minimum); 
			int avWidth = (int)(totalWidth * av);
			DrawBar(Dc, trackBar.colorLeft, left, top, width, height);
			// With those numbers, the right part covers 100 to 162 and the unavailable part covers
			// 162 to 203. Each part is drawn only when it is wider than zero.
			if (avWidth > width)
				DrawBar(Dc, trackBar.colorRight, width, top, avWidth-width, height);
			if (avWidth < totalWidth)
				DrawBar(Dc, trackBar.colorNotAvailable, avWidth, top, totalWidth-avWidth, height);
			Dc.Pen = wx.PenList.ThePenList.FindOrCreatePen(wx.Colour.FindOrCreateColour(trackBar.colorSlider));
			// The slider is two vertical lines just right of the value part, at x 101 and 102 in
			// the example, reaching one pixel above the bar.
			Dc.DrawLine(width+1, top-1, width+1, top+height);
			Dc.Pen = wx.PenList.ThePenList.FindOrCreatePen(wx.Colour.FindOrCreateColour(trackBar.colorSlider2));
			Dc.DrawLine(width+2, top-1, width+2, top+height);
		}
		
		/// <summary>
		/// The colours array needs one entry per pixel row of the bar, so at least 6 here.
		/// </summary>
		private void DrawBar(wx.DC Dc, System.Drawing.Color[] colors, int left, int top, int width, int height) {
			int right = left+width;
			int bottom = top+height;
			if (width >= 1) {
				for (int y=0; y<height; y++) {
					Dc.Pen = wx.PenList.ThePenList.FindOrCreatePen(wx.Colour.FindOrCreateColour(colors[y]));
					Dc.DrawLine(left, y+top, right, y+top);
				}
			}
			// The edges are drawn only when the part is at least 2 pixels wide, so a 1-pixel part
			// keeps its row colours.
			if (width >= 2) {
				Dc.Pen = wx.PenList.ThePenList.FindOrCreatePen(wx.Colour.FindOrCreateColour(colors[0]));
				Dc.DrawLine(left, top, left, bottom);
				Dc.DrawLine(right, top, right, bottom);
			}
		}
	}
	
}
