namespace NntpApp
{
	/// <summary>
	/// How a link begins in a text written by a user (a message, a comment): a text part from one
	/// of these starts up to the next white space is shown as a link.
	/// </summary>
	public static class AppLink
	{
		public static readonly string[] LinkStarts = new string[] {
			"nntp://", "http://", "https://", "ftp://", "news://", "keyword://", nntp.Settings.PROTOCOL_SCHEME + "://", "www."
		};
	}
}
