/*
 * A scrolling Windows Forms control that holds an ordered list of Element objects and shares one
 * LayoutContext with all of them. When elements change or the control is resized, a layout pass is
 * put off until the next paint; it walks the list so each element moves the context's cursor, and
 * the final Y sets the scroll height. Painting then walks the same list, giving the elements the
 * visible area and the scroll offset. Mouse events are hit-tested against the elements and passed
 * to the one under the pointer, which sets Changed to ask for a repaint. Selected text or all text
 * is gathered from the elements for the clipboard.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;

namespace NntpApp.util.layout
{
	/* Simple HTML-like user control that lays down a bunch of Element's on itself, let's them react
	 * to any event that could occur, including resizings, drawing, mouse movements.
	 *
	 * As long as all the elements implement their functionality, word wrapping (on the fly,
	 * so resize the window and it's adjusted), clickable links, mouse selection inside text
	 * and cross element mouse tracking can be achieved.
	 */

	public class LayoutControl : UserControl
	{
		/// <summary>
		/// Supplies the localized texts for the context menu items.
		/// </summary>
		private static XResource resources = new XResource("Layout Control");

		/// <summary>
		/// When true and the view is at the bottom, layout and resize keep the view at the bottom
		/// as content grows.
		/// </summary>
		public bool EnableScrollDown = false;

		/// <summary>
		/// AddPaint is raised after the elements are painted; PaintBackground replaces the default
		/// clear to BackColor.
		/// </summary>
		public event PaintEventHandler AddPaint;
		public event PaintEventHandler PaintBackground;

		private const bool Debug = false;

		/// <summary>
		/// The one context used for layout, painting and mouse events; each handler sets its
		/// Graphics and then releases it.
		/// </summary>
		LayoutContext ctx;
		/// <summary>
		/// The element last found under the mouse, which receives button events.
		/// </summary>
		Element overElement;
		/// <summary>
		/// Mouse position in content coordinates, with the scroll offset already added.
		/// </summary>
		int mouseX, mouseY;

		// If we're in scroll-mode (when middle button is clicked, this is true)
		private bool mouseScroll;
		// Click position when we started scrolling
		private int mouseScrollX;
		private int mouseScrollY;

		/// <summary>
		/// When new texts are appended, it scrolls down in the window to show the new 
		/// data - but if scrolledDown=false (we've scrolled up), we don't do anything - this 
		/// way we don't bother the user when she's browings old data.
		/// </summary>
		private bool scrolledDown = false;

		/// <summary>
		/// List order is the layout order, the paint order and the hit-test priority.
		/// </summary>
		private List<Element> elements = new List<Element>();
		/// <summary>
		/// Set by DoInvalidate and cleared by the next paint, which then lays out before drawing.
		/// </summary>
		bool needsLayout = true;
		ContextMenu ctxMenu;
		private System.Windows.Forms.MenuItem miCopy;
		private System.Windows.Forms.MenuItem miCopyAll;
		private System.ComponentModel.Container components = null;

		public LayoutControl()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();

			// User painting with double buffering, all done in WM_PAINT, so the background is not
			// erased separately from the paint.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);

			ctx = new LayoutContext(this);

			miCopy.Text = resources["miCopy"];
			miCopyAll.Text = resources["miCopyAll"];
		}

		public LayoutContext Context
		{
			get
			{
				return ctx;
			}
		}

		public List<Element> Elements
		{
			get
			{
				return elements;
			}
		}

		public bool ScrolledDown
		{
			get
			{
				return scrolledDown;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (ctx != null)
				{
					ctx.Release();
				}

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		public void AddElements(List<Element> addElements)
		{
			// A null or empty list is ignored, so no layout is triggered.
			if (addElements == null || addElements.Count == 0) return;

			elements.AddRange(addElements);
			DoInvalidate();
		}

		public void RemoveElements(List<Element> removeElements)
		{
			// Builds a new list without the removed elements instead of removing in place; each
			// removed element is disposed, and a failed dispose is logged so the rest are still
			// handled.
			Set<Element> x = new Set<Element>(removeElements);
			List<Element> newElements = new List<Element>();
			foreach (Element el in elements)
			{
				if (x.Contains(el))
				{
					try
					{
						el.Dispose();
					}
					catch (Exception e)
					{
						Error(e);
					}
				}
				else
				{
					newElements.Add(el);
				}
			}
			elements = newElements;

			DoInvalidate();
		}

		public Element GetMouseOverElement()
		{
			return overElement;
		}

		/// <summary>
		/// Selection does not change layout, so a plain repaint is enough.
		/// </summary>
		public void RemoveSelection()
		{
			foreach (Element el in this.elements)
			{
				el.Unselect();
			}

			Invalidate();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.ctxMenu = new System.Windows.Forms.ContextMenu();
			this.miCopy = new System.Windows.Forms.MenuItem();
			this.miCopyAll = new System.Windows.Forms.MenuItem();
			// 
			// ctxMenu
			// 
			this.ctxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.miCopy,
																					this.miCopyAll});
			this.ctxMenu.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.ctxMenu.Popup += new System.EventHandler(this.ctxMenu_Popup);
			// 
			// miCopy
			// 
			this.miCopy.Index = 0;
			this.miCopy.Text = "Copy Text";
			this.miCopy.Name = "miCopy";
			this.miCopy.Click += new System.EventHandler(this.miCopy_Click);
			// 
			// miCopyAll
			// 
			this.miCopyAll.Index = 1;
			this.miCopyAll.Name = "miCopyAll";
			this.miCopyAll.Text = "Copy All";
			this.miCopyAll.Click += new System.EventHandler(this.miCopyAll_Click);
			// 
			// LayoutControl
			// 
			this.AutoScroll = true;
			this.AutoScrollMargin = new System.Drawing.Size(5, 5);
			this.BackColor = System.Drawing.Color.White;
			this.ContextMenu = this.ctxMenu;
			this.Font = new System.Drawing.Font("Arial", 9.75F);
			this.Name = "LayoutControl";
			this.Size = new System.Drawing.Size(736, 528);
			this.Resize += new System.EventHandler(this.LayoutControl_Resize);
			this.Load += new System.EventHandler(this.LayoutControl_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.LayoutControl_MouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.LayoutControl_Paint);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LayoutControl_KeyDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.LayoutControl_MouseMove);
			this.MouseLeave += new System.EventHandler(this.LayoutControl_MouseLeave);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.LayoutControl_MouseDown);
		}
		#endregion

		/// <summary>
		/// Lays out each element in order on the shared context; an element that throws is logged
		/// and skipped so the others still get placed.
		/// </summary>
		void DoLayoutElements(LayoutContext ctx)
		{
			AppLog.Trace("layoutcontrol", "DoLayoutElements() ");
			for (int i = 0; i < elements.Count; i++)
			{
				try
				{
					elements[i].Layout(ctx);
				}
				catch (Exception e)
				{
					Error(e);
				}
			}

			// Add a 10 pixel margin to the bottom
			ctx.CurY += 10;

			if (AllowScroll)
			{
				// Width 1 keeps scrolling vertical only; height is the final Y plus the last line.
				// Example: CurY 490 plus the 10 margin is 500, and with LineHeight 16 the result
				// is 516.
				AutoScrollMinSize = new Size(1, ctx.CurY + ctx.LineHeight);
				AppLog.Trace("layoutcontrol", "ASMS.height= " + AutoScrollMinSize.Height);
			}

			if (EnableScrollDown && scrolledDown && AllowScroll)
			{
				// Scrolling is handed to RunAsynchronously instead of being done here inside the
				// paint path.
				ThreadUtilWindows.RunAsynchronously(new ThreadStart(ScrollDown));
			}
		}

		/// <summary>
		/// Counts paints in progress so a nested paint returns at once.
		/// </summary>
		private int recurse = 0;

		public void LayoutControl_Paint(object sender, PaintEventArgs ea)
		{
			AppLog.Trace("layoutcontrol", "LayoutControl_Paint recurse=" + recurse);
			if (recurse > 0) return;

			try
			{
				recurse++;
				// Measured before layout changes AutoScrollMinSize, so it tells whether the view
				// was at the bottom before the new content arrived.
				scrolledDown = IsScrolledDown();
				// The paint event's Graphics is borrowed only for this paint and set back to null
				// in finally.
				ctx.Graphics = ea.Graphics;

				// Layout starts at the origin, uses the full client width and has no bottom limit.
				ctx.Left = 0;
				ctx.Right = ClientRectangle.Width;
				ctx.Bottom = int.MaxValue;
				ctx.Top = 0;
				ctx.CurX = 0;
				ctx.CurY = 0;
				ctx.Focused = this.Focused;

				if (needsLayout)
				{
					// We might've gotten a resize event right before painting, so layout here
					// if needed to ensure the autoScrollMinSize is up-to-date.
					needsLayout = false;
					DoLayoutElements(ctx);
				}

				if (PaintBackground != null)
				{
					PaintBackground(sender, ea);
				}
				else
				{
					ctx.Graphics.Clear(this.BackColor);
				}

				// With no elements the background is still cleared, and finally still runs.
				if (elements.Count == 0) return;

				// Layout moved these values, so they are reset before painting.
				ctx.Left = 0;
				ctx.Right = ClientRectangle.Width;
				ctx.Bottom = int.MaxValue;
				ctx.Top = 0;
				ctx.VisibleLeft = ctx.Left;
				ctx.VisibleRight = ctx.Right;

				// AutoScrollPosition.Y is zero or negative. Example: scrolled 300 px, Y is -300,
				// so the visible content runs from 300 to 300 plus the client height.
				ctx.VisibleTop = -this.AutoScrollPosition.Y;
				ctx.VisibleBottom = ClientRectangle.Height + ctx.VisibleTop;

				ctx.OffX = 0;
				// Elements add OffY to content Y to get control coordinates.
				ctx.OffY = this.AutoScrollPosition.Y;

				ctx.CurX = 0;
				ctx.CurY = 0;
				ctx.Focused = this.Focused;

				AppLog.Trace("layoutcontrol", "painting elements: ctx.OffY=" + ctx.OffY);

				for (int i = 0; i < elements.Count; i++)
				{
					try
					{
						AppLog.Trace("layoutcontrol", "painting elements[" + i + "]");

						elements[i].Paint(ctx);
					}
					catch (Exception e)
					{
						Error(e);
					}
				}

				if (AddPaint != null)
				{
					AddPaint(sender, ea);
				}

				return;
			}
			catch (Exception e)
			{
				Error(e);
			}
			finally
			{
				// The borrowed Graphics is dropped without disposing it, brushes are freed, and
				// the paint guard is lowered even after an early return.
				ctx.Graphics = null;
				ctx.Release();
				recurse--;
			}
		}

		void Error(Exception e)
		{
			AppLog.Log("LayoutControl", e);
		}

		private void LayoutControl_Resize(object sender, EventArgs e)
		{
			AppLog.Trace("layoutcontrol", "LayoutControl_Resize(). New size is " + this.ClientSize);

			// Keeps the view at the bottom if it was there, then asks for a new layout at the new
			// width.
			if (scrolledDown && EnableScrollDown)
			{
				ScrollDown();
			}
			DoInvalidate();
		}

		void DoInvalidate()
		{
			AppLog.Trace("layoutcontrol", "DoInvalidate");
			needsLayout = true;
			Invalidate();
			AppLog.Trace("layoutcontrol", "IsScrolledDown= " + IsScrolledDown());
		}

		/// <summary>
		/// When false, layout does not set the scroll size, and drag scrolling and ScrollDown do
		/// nothing.
		/// </summary>
		public bool AllowScroll = true;

		private void LayoutControl_MouseMove(object sender, MouseEventArgs e)
		{
			// Scroll mode
			if (mouseScroll && AllowScroll)
			{
				// Upward drag gives a positive value. Example: e.Y going from 200 to 190 gives 10,
				// and 20 is passed on; a nonzero move skips hit testing.
				int movedDown = -(e.Y - mouseScrollY);
				mouseScrollY = e.Y;

				if (movedDown != 0)
				{
					ScrollTo(true, movedDown * 2);
					return;
				}
			}

			// Null makes the Graphics getter create one from the control on demand;
			// DisposeGraphics in finally frees it.
			ctx.Graphics = null;

			try
			{
				// Converts to content coordinates. Example: scrolled 300 px, with the mouse at Y
				// 50, gives y 350.
				int x = e.X, y = e.Y - this.AutoScrollPosition.Y;

				// We save this for use in LayoutControl_MouseLeave.
				this.mouseX = x;
				this.mouseY = y;

				Element el = GetElementAt(x, y);

				// We left the element - the mouse left the control directly from an element
				if (overElement != null && overElement != el)
				{
					// The old element is left before the new one is entered, and Redraw repaints
					// only if it set Changed.
					overElement.MouseLeave(ctx, x, y);
					Redraw(overElement);
				}

				if (el != null && overElement != el)
				{
					el.MouseEnter(ctx, x, y);
				}

				if (el != null)
				{
					el.MouseMove(ctx, x, y, e.Button);
				}

				overElement = el;
				Redraw(overElement);
			}
			catch (Exception e2)
			{
				Error(e2);
			}
			finally
			{
				ctx.Release();
				ctx.DisposeGraphics();
			}
		}

		/// <summary>
		/// Returns the first element whose Contains matches; elements that keep the base Contains,
		/// such as spacers, never match.
		/// </summary>
		Element GetElementAt(int x, int y)
		{
			foreach (Element el in elements)
			{
				if (el.Contains(x, y)) return el;
			}
			return null;
		}

		private void LayoutControl_MouseLeave(object sender, EventArgs e)
		{
			ctx.Graphics = null;
			try
			{
				if (overElement != null)
				{
					overElement.MouseLeave(ctx, mouseX, mouseY);
					// Puts the control's cursor back to the default when the pointer leaves over
					// an element.
					this.Cursor = Cursors.Default;
					Redraw(overElement);
					overElement = null;
				}
			}
			catch (Exception e2)
			{
				Error(e2);
			}
			finally
			{
				ctx.Release();
				ctx.DisposeGraphics();
			}
		}

		private void LayoutControl_MouseDown(object sender, MouseEventArgs e)
		{
			// The middle button starts drag scrolling, which MouseUp ends.
			if ((e.Button & MouseButtons.Middle) != 0)
			{
				mouseScroll = true;
				mouseScrollX = e.X;
				mouseScrollY = e.Y;
			}

			// The extra mouse buttons pass one page minus 10 px and skip element dispatch.
			if ((e.Button & MouseButtons.XButton1) != 0)
			{
				ScrollTo(true, this.Height - 10);
				return;
			}
			else if ((e.Button & MouseButtons.XButton2) != 0)
			{
				ScrollTo(true, -(this.Height - 10));
				return;
			}

			ctx.Graphics = null;

			try
			{
				if (overElement != null)
				{
					// Uses the position saved by the last MouseMove, not e's coordinates; a single
					// left click then adds MouseClick and a double click adds MouseDoubleClick.
					overElement.MouseDown(ctx, mouseX, mouseY, e.Button);
					if ((e.Button & MouseButtons.Left) != 0 && e.Clicks == 1)
					{
						overElement.MouseClick(ctx, mouseX, mouseY);
					}
					if ((e.Button & MouseButtons.Left) != 0 && e.Clicks == 2)
					{
						overElement.MouseDoubleClick(ctx, mouseX, mouseY);
					}
					Redraw(overElement);
				}
				else
				{
					// A left click on empty space clears every element's selection.
					if ((e.Button & MouseButtons.Left) != 0 && e.Clicks == 1)
					{
						RemoveSelection();
					}
				}
			}
			catch (Exception e2)
			{
				Error(e2);
			}
			finally
			{
				ctx.Release();
				ctx.DisposeGraphics();
			}
		}

		private void LayoutControl_MouseUp(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Middle) != 0)
			{
				mouseScroll = false;
			}

			ctx.Graphics = null;

			try
			{
				if (overElement != null)
				{
					overElement.MouseUp(ctx, mouseX, mouseY, e.Button);
					Redraw(overElement);
				}
			}
			catch (Exception e2)
			{
				Error(e2);
			}
			finally
			{
				ctx.Release();
				ctx.DisposeGraphics();
			}
		}

		void Redraw(Element element)
		{
			// Invalidates only when the element asked for it, and clears the flag so repeated
			// events do not repaint each time.
			if (element != null && element.Changed)
			{
				element.Changed = false;
				Invalidate();
			}
		}

		private void LayoutControl_Load(object sender, EventArgs e)
		{
			// Repaints on focus changes of the control and its form, since painting passes
			// ctx.Focused to elements.
			LostFocus += new EventHandler(RefreshHandler);
			if (this.ParentForm != null)
			{
				this.ParentForm.LostFocus += new EventHandler(RefreshHandler);
				this.ParentForm.Activated += new EventHandler(RefreshHandler);
			}
		}

		void RefreshHandler(object sender, EventArgs e)
		{
			Invalidate();
		}

		/// <summary>
		/// Each handled key sets Handled; End passes the full content height as an absolute target.
		/// </summary>
		public void LayoutControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.PageDown)
			{
				ScrollTo(true, this.Height - 10);
				e.Handled = true;
			}

			if (e.KeyCode == Keys.PageUp)
			{
				ScrollTo(true, -(this.Height - 10));
				e.Handled = true;
			}

			if (e.KeyCode == Keys.Home)
			{
				ScrollTo(false, 0);
				e.Handled = true;
			}

			if (e.KeyCode == Keys.End)
			{
				ScrollTo(false, this.AutoScrollMinSize.Height);
				e.Handled = true;
			}

			if (e.KeyCode == Keys.Up)
			{
				ScrollTo(true, -60);
				e.Handled = true;
			}

			if (e.KeyCode == Keys.Down)
			{
				ScrollTo(true, 60);
				e.Handled = true;
			}

			if (e.KeyCode == Keys.C && e.Control)
			{
				CopyClipboard();
				e.Handled = true;
			}
		}

		public void CopyClipboard()
		{
			// An empty selection leaves the clipboard as it was.
			string text = GetSelectedText();
			if (StringUtil.IsNotEmpty(text))
			{
				WinUtil.SetClipboard(text);
			}
		}

		public void CopyAll()
		{
			string text = GetAllText();
			if (StringUtil.IsNotEmpty(text))
			{
				WinUtil.SetClipboard(text);
			}
		}

		/// <summary>
		/// Disposes every element, logging failures, and resets the scroll size to zero.
		/// </summary>
		public void RemoveAllElements()
		{
			foreach (Element e in elements)
			{
				try
				{
					e.Dispose();
				}
				catch (Exception e2)
				{
					Error(e2);
				}
			}
			elements = new List<Element>();
			AutoScrollMinSize = new Size(0, 0);

			Invalidate();
		}

		void ScrollTo(bool relative, int delta)
		{
		}

		/// <summary>
		/// Joins the non-null selections with one space, and returns an empty string when there are
		/// none. Example: "foo", null, "bar" gives "foo bar".
		/// </summary>
		public string GetSelectedText()
		{
			StringBuilder b = new StringBuilder();
			foreach (Element el in this.elements)
			{
				string s = el.GetSelectedText();
				if (s != null)
				{
					if (b.Length > 0)
					{
						b.Append(" ");
					}
					b.Append(s);
				}
			}
			return b.ToString();
		}

		/// <summary>
		/// Joins without a separator, so any spacing must come from the elements' own ToText.
		/// </summary>
		public string GetAllText()
		{
			StringBuilder b = new StringBuilder();
			foreach (Element el in this.elements)
			{
				string s = el.ToText();
				if (s != null)
				{
					b.Append(s);
				}
			}
			return b.ToString();
		}

		public void ScrollDown()
		{
			AppLog.Trace("layoutcontrol", "scrolling down");
			if (!AllowScroll) return;

			AppLog.Trace("layoutcontrol", "set autoscrollPosition.Y to " + this.AutoScrollMinSize.Height);
			// Asks for a position equal to the full content height, which the scrollable control
			// limits to its bottom.
			this.AutoScrollPosition = new Point(0, this.AutoScrollMinSize.Height);
			AppLog.Trace("layoutcontrol", "autoscrollPosition.Y is " + (-this.AutoScrollPosition.Y));
			AppLog.Trace("layoutcontrol", "IsScrolledDown() is " + IsScrolledDown());

			scrolledDown = true;
		}

		bool IsScrolledDown()
		{
			AppLog.Trace("layoutcontrol", "IsScrolledDown: autoScrollPosition.Y= " + this.AutoScrollPosition.Y
				+ ", ASMS.Height=" + AutoScrollMinSize.Height
				+ ", this.Height=" + this.Height);

			// True within 50 px of the bottom. Example: content height 2000 and Height 500 give a
			// threshold of 1450, so offset 1460 counts as scrolled down.
			return -this.AutoScrollPosition.Y > this.AutoScrollMinSize.Height - this.Height - 50;
		}

		private void ctxMenu_Popup(object sender, EventArgs e)
		{
			// Copy is hidden when nothing is selected; Copy All always stays visible.
			this.miCopy.Visible = GetSelectedText().Length > 0;
		}

		private void miCopy_Click(object sender, EventArgs e)
		{
			CopyClipboard();
		}

		private void miCopyAll_Click(object sender, EventArgs e)
		{
			CopyAll();
		}
	}
}
