/*
 * Vertical alignment: top, middle or bottom, with Top as the default.
 */
namespace NntpApp.util.layout
{
	public enum VAlignEnum
	{
		Top,
		Middle,
		Bottom
	}
}
