using System;
using NntpApp.util;

namespace NntpApp.nntp.thumbnail
{
	/// <summary>
	/// A small picture of an image file the service indexed, with the file it shows. Content is
	/// the picture's image data (empty when the service has none); the thumb size is the size it
	/// is shown at, the original size that of the image.
	/// </summary>
	public class Thumbnail
	{
		#region Fields
		public long FileID;
		public string MessageID;
		public string Newsgroup;
		public string FileName;
		public long FileSize;
		public DateTime FileDate;
		public string Title;
		public string Author;
		public int OrigWidth;
		public int OrigHeight;
		public int ThumbWidth;
		public int ThumbHeight;
		public byte[] Content;
		private Article article;
		#endregion

		#region Constructor
		public Thumbnail() {}

		internal Thumbnail(Article article)
		{
			this.article = article;
		}
		#endregion

		#region Properties
		public bool IsContent {
			get { return Content != null && Content.Length > 0; }
		}

		public int DisplayWidth {
			get { return ThumbWidth; }
		}

		public int DisplayHeight {
			get { return ThumbHeight; }
		}
		#endregion

		/// <summary>
		/// Sorts by file name, then by file id.
		/// </summary>
		public class SortFileName : DelegateComparer<Thumbnail>
		{
			public override IComparable Get(Thumbnail t)
			{
				return t.FileName;
			}

			public override IComparable Get2(Thumbnail t)
			{
				return t.FileID;
			}
		}

		/// <summary>
		/// The file the picture shows, the same object each time.
		/// </summary>
		public Article GetArticle()
		{
			return article;
		}
	}
}
