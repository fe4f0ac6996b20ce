/*
 * A horizontal gap: it moves the layout cursor right by a fixed width, but not at a line's start
 * and not when the gap would not fit.
 */
namespace NntpApp.util.layout
{
	public class ElHSpace : Element
	{
		int width;

		public ElHSpace(int width)
		{
			this.width = width;
		}

		public override void Layout(LayoutContext ctx)
		{
			if (ctx.CurX == ctx.Left) return;

			if (!ctx.FitsInLine(width)) return;

			ctx.CurX += width;
		}
	}
}
