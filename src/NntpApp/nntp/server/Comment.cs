using System;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// A comment and rating of a thread as the service stores it. Rating -1 means no rating;
	/// RatingAudio and RatingImage 0 mean none; UserColor -1 means the default color.
	/// </summary>
	public class Comment
	{
		#region Fields
		public long CommentID;
		public long ThreadID;
		public string Author;
		public string Text;
		public int Rating = -1;
		public int RatingAudio;
		public int RatingImage;
		public string Language;
		public DateTime Created;
		public int UserColor = -1;
		public Map<string, Garnefen> Garnefens;
		public Set<string> SpamLinks;
		#endregion

		public Comment() {}
	}
}
