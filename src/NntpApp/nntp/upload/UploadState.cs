namespace NntpApp.nntp.upload
{
	/// <summary>
	/// The states of an upload by name (the values of Upload.State).
	/// </summary>
	public static class UploadState
	{
		public const string Waiting = Upload.STATE_WAITING;
		public const string Uploading = Upload.STATE_UPLOADING;
		public const string Done = Upload.STATE_DONE;
		public const string Error = Upload.STATE_ERROR;
		public const string Canceled = Upload.STATE_CANCELED;
		public const string Deleted = Upload.STATE_DELETED;
	}
}
