namespace System.Windows.Forms
{
	/// <summary>
	/// Where an ImageLinkLabel puts its image, relative to its text.
	/// </summary>
	public enum ImagePosition
	{
		Left,
		Top,
		Right,
		Bottom
	}
}
