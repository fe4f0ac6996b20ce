/*
 * Base for every item in a LayoutControl: subclasses must implement Layout, and the other members
 * default to doing nothing, reporting no hit for Contains, or returning null.
 */
using System.Windows.Forms;

namespace NntpApp.util.layout
{
	public abstract class Element
	{
		/// <summary>
		/// Set by a subclass during a mouse event to ask for a repaint; LayoutControl.Redraw clears
		/// it after invalidating.
		/// </summary>
		public bool Changed = false;
		public string ToTextStr;

		public abstract void Layout(LayoutContext ctx);

		public virtual void Paint(LayoutContext ctx)
		{
		}

		public virtual bool Contains(int x, int y)
		{
			return false;
		}

		public virtual void Dispose()
		{
		}

		public virtual void MouseEnter(LayoutContext ctx, int x, int y)
		{
		}

		public virtual void MouseMove(LayoutContext ctx, int x, int y, MouseButtons buttons)
		{
		}

		public virtual void MouseLeave(LayoutContext ctx, int x, int y)
		{
		}

		public virtual void MouseDown(LayoutContext ctx, int x, int y, MouseButtons buttons)
		{
		}

		public virtual void MouseUp(LayoutContext ctx, int x, int y, MouseButtons buttons)
		{
		}

		public virtual void MouseClick(LayoutContext ctx, int x, int y)
		{
		}

		public virtual void MouseDoubleClick(LayoutContext ctx, int x, int y)
		{
		}

		public virtual void Unselect()
		{
		}

		public virtual string GetSelectedText()
		{
			return null;
		}

		/// <summary>
		/// Used by Copy All unless overridden, so an element with no ToTextStr adds nothing to the
		/// copied text.
		/// </summary>
		public virtual string ToText()
		{
			return ToTextStr;
		}
	}
}
