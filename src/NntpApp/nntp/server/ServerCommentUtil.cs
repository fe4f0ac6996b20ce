using System.Collections.Generic;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.chat;

namespace NntpApp.nntp.server
{
	public class ServerCommentUtil
	{
		/// <summary>Makismalt antal kommentarer en bruger maa skrive til et indlaeg - maa ikke overskrides - beskyttelse mod formalsbrug.</summary>
		public const int MaxCommentsByUser=5;
		
		/// <summary>
		/// Counts comments whose Author matches the current nickname, for checking against
		/// MaxCommentsByUser.
		/// </summary>
		public static int GetCountCommentsByUser(List<Comment> comments)
		{
			int d=0;
			// Counts by nickname equality, so comments by another user with the same nickname are
			// counted too.
			string me=ChatUtil.GetNickname();
			foreach(Comment c in comments) {
				if(c.Author==me) {
					d++;
				}
			}
			
			return d;
		}
		
		public static bool IsCommentEmpty(Comment comment)
		{
			// Null counts as empty. && binds tighter than ||, so a non-null comment is empty only
			// when text is empty, Rating is -1 and both other ratings are 0.
			return comment==null || StringUtil.IsEmpty(comment.Text) && comment.Rating==-1 && comment.RatingAudio==0 && comment.RatingImage==0;
		}

	}
}
