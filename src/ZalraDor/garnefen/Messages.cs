namespace ZalraDor.garnefen
{
	/// <summary>
	/// Names used by the thread tab: the string resource sections of its texts and the names of
	/// the worker threads that load its pages.
	/// </summary>
	public static class Messages
	{
		#region resource sections
		public const string SectionGarnefen = "window.garnefen";
		public const string SectionMisc = "misc";
		#endregion

		#region worker thread names
		public const string MsgLoadingNfo = "LoadingNfo";
		public const string MsgLoadingComments = "LoadingComments";
		public const string MsgLoadingSimiliar = "LoadingSimilar";
		#endregion
	}
}
