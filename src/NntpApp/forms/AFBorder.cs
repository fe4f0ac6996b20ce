/*
 * Names the four border sides in the order Top, Left, Bottom, Right, which is not clockwise.
 */
namespace NntpApp.forms
{
	public enum AFBorder
	{
		Top = 0,
		Left,
		Bottom,
		Right
	}
}
