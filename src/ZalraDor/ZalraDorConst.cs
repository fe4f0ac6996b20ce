namespace ZalraDor
{
	/// <summary>
	/// Names the image search gives its pages in the visited-links list: the prefix, the query,
	/// the separator and the page number.
	/// </summary>
	public static class ZalraDorConst
	{
		public const string TN_CURRENT_SEARCHIMAGE_PREFIX = "searchimage:";
		public const string TN_SEARCHIMAGE_SEPARATOR = "#";
	}
}
