/*
 * Adds vertical space by moving the layout cursor down, leaving X unchanged.
 */
namespace NntpApp.util.layout
{
	public class ElVSpace : Element
	{
		int space;

		public ElVSpace(int space)
		{
			this.space = space;
		}

		public override void Layout(LayoutContext ctx)
		{
			ctx.CurY += space;
		}
	}
}
