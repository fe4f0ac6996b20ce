namespace NntpApp.nntp.upload
{
	/// <summary>
	/// A website users asked the service to accept upload links from.
	/// </summary>
	public class UploadWishlist
	{
		public long ID;
		public string Link;
		public string EMail;
		public string Comment;
	}
}
