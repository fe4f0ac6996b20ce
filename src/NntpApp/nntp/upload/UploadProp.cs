/*
 * String keys naming the upload properties for listing and sorting; UploadColumn reuses TITLE and
 * COMMENTS, so those column keys equal their sort keys.
 */
namespace NntpApp.nntp.upload
{
	/// <summary>
	/// The properties uploads are listed and sorted by.
	/// </summary>
	public static class UploadProp
	{
		public const string TITLE = "title";
		public const string AUTHOR = "author";
		public const string NEWSGROUP = "newsgroup";
		public const string CATEGORY = "category";
		public const string CREATED = "created";
		public const string UPLOADED = "uploaded";
		public const string FILE_SIZE = "filesize";
		public const string STATE = "state";
		public const string RATING = "rating";
		public const string COMMENTS = "comments";
	}
}
