/*
 * Narrows the layout region by a left and a right margin and moves the cursor to the new left
 * edge.
 */
namespace NntpApp.util.layout
{
	public class ElMargin : Element
	{
		/// <summary>
		/// The bounds in effect before the last Layout call, kept so a paired ElMarginEnd can put
		/// them back; the margin must be laid out before its end element.
		/// </summary>
		public int oldLeft, oldRight;
		int marginLeft, marginRight;

		public ElMargin(int marginLeft, int marginRight)
		{
			this.marginLeft = marginLeft;
			this.marginRight = marginRight;
		}

		public ElMargin(int margin) : this(margin, margin)
		{
		}

		public override void Layout(LayoutContext ctx)
		{
			oldLeft = ctx.Left;
			oldRight = ctx.Right;

			ctx.Left += marginLeft;
			ctx.Right -= marginRight;
			ctx.CurX = ctx.Left;
		}
	}
}
