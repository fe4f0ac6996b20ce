/*
 * Horizontal alignment: left, center or right, with Left as the default.
 */
namespace NntpApp.util.layout
{
	public enum HAlignEnum
	{
		Left,
		Center,
		Right
	}
}
