/*
 * Computes per-thread rating averages in one constructor pass: it keeps each author's latest
 * rating comment, sums and rounds each rating kind, then shows image and audio ratings when
 * someone gave one or the thread itself qualifies.
 */
using System;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// The average ratings of the comments of a thread, counting only the last rating of each
	/// author, and whether image and audio ratings apply to the thread.
	/// </summary>
	public class CommentStatistics
	{
		#region Fields
		public int Rating;
		public int RatingImage;
		public int RatingAudio;
		public bool ShowRatingImage;
		public bool ShowRatingAudio;
		#endregion

		#region Constructor
		public CommentStatistics(Garnefen thread, List<Comment> comments)
		{
			Map<string, Comment> last = new Map<string, Comment>();
			foreach (Comment c in comments) {
				if (c.Author != null && (c.Rating >= 0 || c.RatingImage > 0 || c.RatingAudio > 0)) {
					// A later comment replaces an earlier one from the same author, so list order
					// decides which rating counts.
					last[c.Author] = c;
				}
			}
			int sum = 0, n = 0, sumImage = 0, nImage = 0, sumAudio = 0, nAudio = 0;
			foreach (Comment c in last.Values) {
				if (c.Rating >= 0) { sum += c.Rating; n++; }
				if (c.RatingImage > 0) { sumImage += c.RatingImage; nImage++; }
				if (c.RatingAudio > 0) { sumAudio += c.RatingAudio; nAudio++; }
			}
			// Math.Round rounds halves to even: ratings 3 and 4 average 3.5 and give 4, while 2
			// and 3 give 2; no ratings give 0.
			Rating = n == 0 ? 0 : (int)Math.Round((double)sum / n);
			RatingImage = nImage == 0 ? 0 : (int)Math.Round((double)sumImage / nImage);
			RatingAudio = nAudio == 0 ? 0 : (int)Math.Round((double)sumAudio / nAudio);
			ShowRatingImage = nImage > 0 || (thread != null && thread.ContainsThumbnails);
			ShowRatingAudio = nAudio > 0 || HasAudio(thread);
		}
		#endregion

		private static bool HasAudio(Garnefen thread)
		{
			return thread != null && (thread.ThreadType & (Garnefen.ThreadTypeContainsPar - 1)) == (int)Garnefen.NThreadTypeEnum.audio;
		}
	}
}
