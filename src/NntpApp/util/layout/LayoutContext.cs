using System;
using System.Drawing;
using System.Windows.Forms;

namespace NntpApp.util.layout
{
	public class LayoutContext
	{
		public LayoutControl Control;
		private Graphics graphics;

		public Graphics Graphics
		{
			get
			{
				// Created from the control when no paint Graphics has been set. DisposeGraphics
				// frees it.
				if (graphics == null) graphics = Control.CreateGraphics();

				return graphics;
			}

			set
			{
				graphics = value;
			}
		}

		public int Top, Left, Bottom, Right;

		/* Coordinates that are currently visible on the control's text layout.
		 * 
		 * See these values as "clipping" values to only paint text
		 * that's actually going to be visible - no need to spend 
		 * time and resources on text that isn't going be displayed.
		 */
		public int VisibleTop, VisibleLeft, VisibleBottom, VisibleRight;

		public int CurX, CurY, LineHeight;

		/* By how much we have to offset our drawing on the drawing surface,
		 * due to the scroll position.
		 */
		public int OffX, OffY;

		public bool Focused;

		Map<Color, Brush> colorToBrush = new Map<Color, Brush>();

		public LayoutContext(LayoutControl control)
		{
			Control = control;
		}

		public void NextLine()
		{
			CurX = Left;
			CurY += LineHeight;
			LineHeight = 0;
		}

		/// <summary>
		/// Applying the height before and after makes the finished line at least this tall, and the
		/// next one too. For example, with LineHeight 12, NextLine(16) moves CurY down by 16 and
		/// leaves LineHeight at 16.
		/// </summary>
		public void NextLine(int lineHeight)
		{
			MaxHeight(lineHeight);

			NextLine();

			MaxHeight(lineHeight);
		}

		public bool IsVisible(int x, int y, int width, int height)
		{
			int a = x + width, b = y + height;

			if (x < VisibleLeft && a < VisibleLeft) return false;
			if (x > VisibleRight && a > VisibleRight) return false;
			if (y < VisibleTop && b < VisibleTop) return false;
			if (y > VisibleBottom && b > VisibleBottom) return false;

			return true;
		}

		public bool IsVisible(int x, int y)
		{
			return x >= VisibleLeft && x <= VisibleRight && y >= VisibleTop && y <= VisibleBottom;
		}

		public bool FitsInLine(int width)
		{
			// The test is strict, so an item that would end exactly at Right does not fit.
			return CurX + width < Right;
		}

		public void MaxHeight(int height)
		{
			LineHeight = Math.Max(LineHeight, height);
		}

		public void DisposeGraphics()
		{
			Release();

			if (graphics != null)
			{
				graphics.Dispose();
				graphics = null;
			}
		}

		/// <summary>
		/// Disposal errors are ignored so that the remaining brushes are still freed.
		/// </summary>
		public void Release()
		{
			foreach (Brush b in colorToBrush.Values)
			{
				try
				{
					b.Dispose();
				}
				catch (Exception)
				{
				}
			}

			colorToBrush.Clear();
		}

		public Brush GetBrush(Color color)
		{
			// Brushes are cached per color until Release. A null result means none exists yet.
			// Callers must not dispose them.
			Brush b = (Brush)colorToBrush[color];
			if (b == null)
			{
				b = new SolidBrush(color);
				colorToBrush[color] = b;
			}

			return b;
		}
	}
}
