namespace NntpApp.util
{
	/// <summary>
	/// Names used by the upload tab (nntp/upload): its strings section with the keys read
	/// from it, and the name of its worker threads.
	/// </summary>
	public static class XU
	{
		/// <summary>
		/// Thread name of the upload tab's background work.
		/// </summary>
		public const string Name = "UploadTab";

		#region strings section and keys
		public const string UploadTab = "NntpApp.nntp.upload.UploadTab";
		public const string BrowseUploads = "BrowseUploads";
		public const string MyUploads = "MyUploads";
		public const string Help = "Help";
		public const string ColumnTitle = "ColumnTitle";
		#endregion
	}
}
