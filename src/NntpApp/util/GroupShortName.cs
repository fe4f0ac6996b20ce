using System;
using System.Drawing;
using System.Text;

namespace NntpApp.util
{
	/// <summary>
	/// Fits a newsgroup name into a width by cutting its leading parts to their first letter, one
	/// part after the other ("comp.lang.c" gives "c.lang.c", then "c.l.c"). If even that is too
	/// wide, only the last part is kept, cut with "..". The last part is never cut to a letter.
	/// </summary>
	public static class GroupShortName
	{
		#region variables
		public static readonly TableShortenAlgorithm ShortenGroupNameInst = new TableShortenAlgorithm(ShortenGroupName);
		public static readonly TableShortenAlgorithm ShortenGroupName2Inst = new TableShortenAlgorithm(ShortenGroupName2);
		#endregion

		#region methods
		/// <summary>
		/// As ShortenGroupName, but "alt.binaries." is first written "a.b.".
		/// </summary>
		public static string ShortenGroupName2(Graphics g, Font font, int width, string name)
		{
			if (name.StartsWith("alt.binaries."))
			{
				name = "a.b." + name.Substring("alt.binaries.".Length);
			}
			return ShortenGroupName(g, font, width, name);
		}

		public static string ShortenGroupName(Graphics g, Font font, int width, string name)
		{
			if (width <= 0)
			{
				return string.Empty;
			}
			if (GraphicsUtil.MeasureString(g, font, name) <= width)
			{
				return name;
			}
			string[] split = name.Split('.');
			for (int i = 0; i < split.Length - 1; i++)
			{
				string shortened = Shorten(split, i);
				if (GraphicsUtil.MeasureString(g, font, shortened) <= width)
				{
					return shortened;
				}
			}
			return GraphicsUtil.ShortenText(g, font, width, split[split.Length - 1], "..", true);
		}

		/// <summary>
		/// The parts up to shortIdx cut to their first letter; empty parts stay empty.
		/// </summary>
		private static string Shorten(string[] split, int shortIdx)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < split.Length; i++)
			{
				if (i > 0)
				{
					sb.Append(".");
				}
				string part = split[i];
				if (i <= shortIdx && part.Length >= 1)
				{
					sb.Append(part[0]);
				}
				else
				{
					sb.Append(part);
				}
			}
			return sb.ToString();
		}
		#endregion
	}
}
