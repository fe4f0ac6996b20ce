/*
 * Restores the left and right bounds saved by its paired ElMargin, ending that margin's indent.
 */
namespace NntpApp.util.layout
{
	public class ElMarginEnd : Element
	{
		ElMargin el;

		public ElMarginEnd(ElMargin el)
		{
			this.el = el;
		}

		public override void Layout(LayoutContext ctx)
		{
			ctx.Left = el.oldLeft;
			ctx.Right = el.oldRight;
		}
	}
}
