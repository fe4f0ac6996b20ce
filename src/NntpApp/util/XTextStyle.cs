using System;


namespace NntpApp.util
{
	public class XTextStyle
	{
		public string Text;
		public XColor Color;
		public int Progress;
		/// <summary>
		/// -1 undefined, 0 left, 1 center, right 2
		/// </summary>
		public int Align;
		/// <summary>
		/// Sort objects in asc order
		/// </summary>
		public int SortIndex;
		/// <summary>
		/// Short text in middle if it's too long
		/// </summary>
		public TextShortenAlgorithm Shorten;

		public XTextStyle()
		{
			Color = XColor.Black;
			// Progress starts at -1, which keeps it apart from any real progress value of zero or
			// more.
			Progress = -1;
			Align = -1;
			SortIndex = 0;
			Shorten = TextShortenAlgorithm.Default;
		}

		/// <param name="text"></param>
		public XTextStyle(string text)
		{
			Color = XColor.Black;
			Progress = -1;
			Align = -1;
			SortIndex = 0;
			Shorten = TextShortenAlgorithm.Default;
			Text = text;
		}

		/// <param name="text"></param>
		/// <param name="color"></param>
		public XTextStyle(string text, XColor color)
		{
			// The defaults are set before Color is overwritten, so the result matches the
			// text-only constructor except for the colour.
			Color = XColor.Black;
			Progress = -1;
			Align = -1;
			SortIndex = 0;
			Shorten = TextShortenAlgorithm.Default;
			Text = text;
			Color = color;
		}
	}
}
