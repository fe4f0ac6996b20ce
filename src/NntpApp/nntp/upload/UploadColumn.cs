namespace NntpApp.nntp.upload
{
	/// <summary>
	/// Keys of the columns of upload tables (see UploadProp for the sort keys they share).
	/// </summary>
	public static class UploadColumn
	{
		public const string Title = UploadProp.TITLE;
		public const string Comments = UploadProp.COMMENTS;
	}
}
