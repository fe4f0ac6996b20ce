/*
 * Breaks the line by moving the layout cursor to the start of the next line.
 */
namespace NntpApp.util.layout
{
	public class ElNewLine : Element
	{
		public ElNewLine()
		{
		}

		public override void Layout(LayoutContext ctx)
		{
			ctx.NextLine();
		}
	}
}
