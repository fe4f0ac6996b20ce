/*
 * Static helpers that turn garnefen records, articles, newsgroups, file names, sizes, ratings,
 * colors and dates into icon file names, CSS class names, links and small HTML fragments. Most
 * icon and class choosers test a fixed list of cases in order and return on the first match, so
 * the order of the checks decides which result wins. FindArticlesByID resolves "u"-prefixed IDs
 * from WebCache or thumbnails first. It fetches the remaining IDs in one RPC call and stores them
 * back in WebCache. IsAnyExtension is the shared extension matcher for lower-cased subjects and
 * file names.
 */
using System;
using System.Collections.Generic;

using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.thumbnail;
using NntpApp.nntp.verify;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.web
{
	public class WebNntpUtil
	{
		public WebNntpUtil()
		{
		}

		public static string GetGarnefenIcon(Garnefen fg)
		{
			return GetGarnefenIcon(fg, true);
		}

		/// <summary>
		/// Checks in priority order: download progress (only when useRequestStatus is set and a
		/// MessageID exists), deleting, updating, thread type, thumbnails, then the NZB icon as the
		/// default. A progress entry that is neither finished nor active falls through to the flag
		/// checks.
		/// </summary>
		public static string GetGarnefenIcon(Garnefen fg, bool useRequestStatus)
		{
			if (fg == null)
				return null;

			if (useRequestStatus && fg.MessageID != null)
			{
				DownloadProgress.ProgressEntry e = DownloadProgress.GetEntry(fg.MessageID);

				if (e != null)
				{
					if (e.IsFinished)
						return "downloaded.png";
					else if (e.IsActive)
						return "requested2.png";
				}
			}

			if (fg.FlagDeleting)
				return "incomplete3.png";

			if (fg.FlagUpdating)
				return "arrow_refresh_small.png";

			// The low 10 bits of ThreadType hold the content type and bit 1024 marks PAR files.
			// For example, 1026 gives type 2 and shows audio.gif even though the PAR bit is set.
			// 1024 alone gives type 0 and shows type_par.png. A value such as 5 without the PAR
			// bit falls through to the thumbnail check.
			if (fg.ThreadType != 0)
			{
				int type = fg.ThreadType;
				bool containsPar = (type & 1024) != 0;
				type &= 1023;

				if (type == 1)
					return "picture.gif";
				if (type == 2)
					return "audio.gif";
				if (type == 3)
					return "film.gif";
				if (type == 4)
					return "compress.gif";
				if (containsPar)
					return "type_par.png";
			}

			if (fg.FlagContainsThumbnails)
				return "picture.gif";

			return "type_nzb.png";
		}

		/// <summary>
		/// An explicit NewsgroupType code decides first; "IMG" is accepted beside the EROTIC code.
		/// Without a matching code, the name filters are tried with Text first, so a group that
		/// passes several filters gets the earliest one's class.
		/// </summary>
		public static string GetNewsgroupClass(Newsgroup ng)
		{
			if (ng is CategoryNewsgroup)
				return "folder";

			string type = ng.NewsgroupType;

			if (StringUtil.IsNotEmpty(type))
			{
				if (type == ServerCategory.MOVIE.Code)
					return "movie";
				if (type == ServerCategory.GAME.Code)
					return "game";
				if (type == ServerCategory.APP.Code)
					return "app";
				if (type == ServerCategory.BOOK.Code)
					return "book";
				if (type == ServerCategory.MUSIC.Code)
					return "audio";
				if (type == ServerCategory.EROTIC.Code || type == "IMG")
					return "img";
			}

			if (NewsgroupFilter.Text.Filter(ng, false))
				return "newsgroup";
			if (NewsgroupFilter.Movies.Filter(ng, false))
				return "movie";
			if (NewsgroupFilter.Pictures.Filter(ng, false))
				return "img";
			if (NewsgroupFilter.Music.Filter(ng, false))
				return "audio";
			if (NewsgroupFilter.Games.Filter(ng, false))
				return "game";
			if (NewsgroupFilter.Applications.Filter(ng, false))
				return "app";

			return "newsgroup";
		}

		public static string GetNewsgroupIcon(Newsgroup ng)
		{
			if (ng is CategoryNewsgroup)
				return "type_newsgroup.png";

			string type = ng.NewsgroupType;

			if (StringUtil.IsNotEmpty(type))
			{
				if (type == ServerCategory.MOVIE.Code)
					return "film.gif";
				if (type == ServerCategory.GAME.Code)
					return "type_game.png";
				if (type == ServerCategory.APP.Code)
					return "compress.gif";
				if (type == ServerCategory.BOOK.Code)
					return "audio.gif";
				if (type == ServerCategory.MUSIC.Code)
					return "audio.gif";
				// Image-type groups get the film icon instead when any of their category IDs is
				// the erotic video preset category.
				if (type == ServerCategory.EROTIC.Code || type == "IMG")
				{
					if (ng.CategoryIDs != null)
					{
						foreach (int category in ng.CategoryIDs)
						{
							if (category == PresetGroupCategory.BinaryEroticVideo.ID)
							{
								return "film.gif";
							}
						}
					}

					return "picture.gif";
				}
			}

			if (NewsgroupFilter.Text.Filter(ng, false))
				return "type_newsgroup.png";
			if (NewsgroupFilter.Movies.Filter(ng, false))
				return "film.gif";
			if (NewsgroupFilter.Pictures.Filter(ng, false))
				return "picture.gif";
			if (NewsgroupFilter.Music.Filter(ng, false))
				return "audio.gif";
			if (NewsgroupFilter.Games.Filter(ng, false))
				return "type_game.png";
			if (NewsgroupFilter.Applications.Filter(ng, false))
				return "compress.gif";

			return "type_newsgroup.png";
		}

		/// <summary>
		/// Bytes per KB and KB per MB in FormatSize.
		/// </summary>
		private const long SizeFactor = 1024;

		/// <summary>
		/// Works in whole KB with integer division, and uses one decimal only in the 1–10 MB and GB
		/// ranges. For example, 500 bytes rounds up to "1 KB", and 5,000,000 bytes is 4882 KB, so
		/// 48820/1024 = 47, giving "4.7 MB". The GB band starts at 1000 MB, so 1,024,000 KB shows
		/// as "0.9 GB".
		/// </summary>
		public static string FormatSize(long size)
		{
			string str;
			string styleClass;

			long kb = size / SizeFactor;

			if (kb == 0 && size > 0)
				kb = 1;

			if (kb < SizeFactor)
			{
				str = kb + " KB";
				// Sizes of 10 KB and more get a separate CSS class from smaller ones.
				styleClass = kb >= 10 ? "size10KB" : "sizeKB";
			}
			else if (kb < 10L * SizeFactor)
			{
				str = kb * 10 / SizeFactor / 10.0 + " MB";
				styleClass = "sizeMB";
			}
			else if (kb < 1000L * SizeFactor)
			{
				str = kb / SizeFactor + " MB";
				styleClass = "sizeMB";
			}
			else
			{
				str = kb * 10 / SizeFactor / SizeFactor / 10.0 + " GB";
				styleClass = "sizeGB";
			}

			return "<span class=\"" + styleClass + "\"><nobr>" + str + "</nobr></span>";
		}

		public static string FormatColor(string text, XColor color)
		{
			if (StringUtil.IsEmpty(text))
				return HttpUtil.Escape(text);

			return "<font color=\"" + GetHtmlColor(color) + "\">" + HttpUtil.Escape(text) + "</font>";
		}

		/// <summary>
		/// AvgRating appears to be a 0–100 scale where a negative value means unrated. An unrated
		/// entry gets the comments icon only if it has comments, otherwise null. Rated entries step
		/// through bands: below 45 gets the x icon, 45–54 the comments icon, then one star per nine
		/// points up to five stars at 91 and above.
		/// </summary>
		public static string GetGarnefenRatingStars(Garnefen fg)
		{
			if (fg == null)
				return null;

			int rating = fg.AvgRating;

			if (rating < 0)
				return fg.NumComments <= 0 ? null : "rating_comments.png";
			else if (rating < 45)
				return "rating_x.png";
			else if (rating < 55)
				return "rating_comments.png";
			else if (rating < 64)
				return "rating_1.png";
			else if (rating < 73)
				return "rating_2.png";
			else if (rating < 82)
				return "rating_3.png";
			else if (rating < 91)
				return "rating_4.png";
			else
				return "rating_5.png";
		}

		/// <summary>
		/// Entries with thumbnails link to the image view, all others to the file list. A null
		/// entry gives an empty string, not null.
		/// </summary>
		public static string GetGarnefenLink(Garnefen fg)
		{
			if (fg == null)
				return "";
				
			if (fg.ContainsThumbnails)
				return "/garnefen/" + fg.GarnefenID + "?view=img";
			else
				return "/garnefen/" + fg.GarnefenID + "?view=files";
		}

		private const string Hex = "0123456789ABCDEF";

		/// <summary>
		/// Each loop pass writes one byte, starting with the lowest, so the low byte comes first.
		/// For example, 0x112233 becomes "#332211".
		/// </summary>
		public static string GetColor(int color)
		{
			char[] res = new char[6];

			for (int i = 0; i < 3; i++)
			{
				res[i * 2 + 0] = Hex[(color >> (8 * i + 4)) & 0x0F];
				res[i * 2 + 1] = Hex[(color >> (8 * i + 0)) & 0x0F];
			}

			return "#" + new string(res);
		}

		/// <summary>
		/// Writes R, G and B as two uppercase hex digits each, in that order.
		/// </summary>
		public static string GetHtmlColor(XColor color)
		{
			char[] res = new char[7];

			res[0] = '#';
			res[1] = Hex[(color.R >> 4) & 0x0F];
			res[2] = Hex[(color.R >> 0) & 0x0F];
			res[3] = Hex[(color.G >> 4) & 0x0F];
			res[4] = Hex[(color.G >> 0) & 0x0F];
			res[5] = Hex[(color.B >> 4) & 0x0F];
			res[6] = Hex[(color.B >> 0) & 0x0F];

			return new string(res);
		}

		/// <summary>
		/// DateTime.MinValue is treated as "no date" and gives an empty string.
		/// </summary>
		public static string FormatDate(DateTime date)
		{
			if (date == DateTime.MinValue)
				return "";

			return "<nobr>" + NntpUtil.FormatDate(date) + "</nobr>";
		}

		public static string FormatDateYear(DateTime date)
		{
			if (date == DateTime.MinValue)
				return "";

			return "<nobr>" + NntpUtil.FormatDateYear(date) + "</nobr>";
		}

		/// <summary>
		/// Negative means no rating and gives null. 0–24 is bad, 25–74 neutral, 75 and above good.
		/// </summary>
		public static string FormatRating(int rating)
		{
			if (rating < 0)
				return null;

			if (rating < 25)
				return WebUtil.Image("rating_bad.png");
			else if (rating < 75)
				return WebUtil.Image("rating_neutral.png");
			else
				return WebUtil.Image("rating_good.png");
		}

		/// <summary>
		/// With useArticleStatus set, the download state and completeness override the type icon.
		/// The type checks below run on the lower-cased subject.
		/// </summary>
		public static string GetArticleIcon(Article article, bool useArticleStatus)
		{
			if (useArticleStatus)
			{
				ViewState s = article.GetState();

				if (s == ViewState.Downloaded)
					return "downloaded.png";
				else if (s == ViewState.WaitingDownload)
					return "requested2.png";
				else if (!article.IsComplete() || s == ViewState.Incomplete)
					return "incomplete3.png";
			}

			string subject = article.Subject.ToLower();

			// Type detection is skipped only for subjects containing "re:" that are also under
			// 3000 bytes. Most media and archive icons also need at least 10000 bytes; smaller
			// articles fall through to the text icon.
			if (article.Size >= 3000 || !IsReplySubject(subject))
			{
				if (VerifyUtil.IsVerifyArticle(article))
					return "type_par.png";
				if (FileNameUtil.IsArchiveArticle(article) && article.Size >= 10000)
					return "compress.gif";
				if (NntpUtil.IsAnyExtension(subject, NntpUtil.ExtensionAudio) && article.Size >= 10000)
					return "audio.gif";
				if (NntpUtil.IsAnyExtension(subject, NntpUtil.ExtensionImage) && article.Size >= 10000)
					return "picture.gif";
				if (NntpUtil.IsAnyExtension(subject, NntpUtil.ExtensionMovie) && article.Size >= 10000)
					return "film.gif";
				if (NntpUtil.IsAnyExtension(subject, NntpUtil.ExtensionNFO))
					return "comment.gif";
				if (NntpUtil.IsAnyExtension(subject, NntpUtil.ExtensionNZB))
					return "type_nzb.png";
				if (NntpUtil.IsAnyExtension(subject, NntpUtil.ExtensionDOC))
					return "type_text.png";
			}

			if (article.Size < 10000)
				return "type_text.png";

			// Large articles with no recognised extension still get the picture icon in image
			// newsgroups, but only up to 5,000,000 bytes.
			if (StringUtil.IsNotEmpty(article.Newsgroup) &&
				NntpUtil.IsImageNewsgroup(article.Newsgroup) &&
				article.Size >= 10000 &&
				article.Size <= 5000000)
				return "picture.gif";

			return "type_unknown.png";
		}

		private static bool IsReplySubject(string subject)
		{
			return subject.IndexOf("re:") != -1;
		}

		/// <summary>
		/// Only the visible text is shortened from "alt.binaries." to "a.b."; the href keeps the
		/// full group name.
		/// </summary>
		public static string FormatNewsgroup(string newsgroup)
		{
			if (StringUtil.IsEmpty(newsgroup))
				return "";

			string s = newsgroup;

			if (s.StartsWith("alt.binaries."))
				s = "a.b." + s.Substring("alt.binaries.".Length);

			return string.Format("<a href=\"/newsgroup/{0}\">{1}</a>",
				HttpUtil.Escape(newsgroup), HttpUtil.Escape(s));
		}

		/// <summary>
		/// Numeric IDs get the "u" prefix that FindArticlesByID expects. For example, 42 gives
		/// "/view/u42".
		/// </summary>
		public static string LinkViewArticle(long ID)
		{
			return LinkViewArticle("u" + ID);
		}

		public static string LinkViewArticle(string ID)
		{
			if (!StringUtil.IsNotEmpty(ID))
				return null;

			return "/view/" + ID;
		}

		public static string LinkViewArticle(Article article)
		{
			if (article == null)
				return null;

			return LinkViewArticle(article.ID);
		}

		/// <summary>
		/// Invalid or empty authors give "" so callers can pass the result to WebUtil.Link, which
		/// then renders plain text.
		/// </summary>
		public static string LinkAuthor(string author)
		{
			if (StringUtil.IsEmpty(author) || !NntpUtil.IsValidAuthor(author))
				return "";

			return "/search?type=garnefen&q=" + HttpUtil.Escape(NntpUtil.GetUploaderQuery(author)) + "&search";
		}

		public static Article FindArticleByID(string str)
		{
			if (StringUtil.IsEmpty(str))
				return null;

			List<string> l = new List<string>();
			l.Add(str);

			List<Article> res = FindArticlesByID(l);

			if (res.Count == 0)
				return null;

			return res[0];
		}

		/// <summary>
		/// Cached articles are added first and fetched ones after, so the result order does not
		/// follow the input order. Strings without the "u" prefix are skipped.
		/// </summary>
		public static List<Article> FindArticlesByID(List<string> list)
		{
			List<Article> res = new List<Article>();
			List<long> fetchIDs = new List<long>();

			foreach (string str in list)
			{
				if (str.StartsWith("u"))
				{
					long ID = StringUtil.ToLong(str.Substring("u".Length), -1);

					// ToLong falls back to -1 when parsing fails; both -1 and 0 are skipped.
					if (ID == -1 || ID == 0)
						continue;

					Article article = FindArticleInCache(ID);

					if (article != null)
						res.Add(article);
					else if (!fetchIDs.Contains(ID))
						fetchIDs.Add(ID);
				}
			}

			if (fetchIDs.Count > 0)
			{
				List<Article> list2;

				// One request fetches all missing IDs, and each returned article goes into
				// WebCache so later lookups are served from the cache.
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.WebServer))
				{
					list2 = rpc.GetArticles(fetchIDs.ToArray());
				}

				foreach (Article article in list2)
				{
					WebCache.Instance.SetArticle(article);
				}

				res.AddRange(list2);
			}

			return res;
		}

		/// <summary>
		/// Looks in the web cache first, then falls back to an article taken from a stored
		/// thumbnail.
		/// </summary>
		private static Article FindArticleInCache(long ID)
		{
			Article cached = WebCache.Instance.GetArticle(ID);
			if (cached != null)
				return cached;

			Thumbnail th = ThumbnailServlet.Instance.GetThumbnail(ID);
			if (th != null)
				return th.GetArticle();

			return null;
		}

		/// <summary>
		/// Lower-cases the name first because IsAnyExtension compares characters exactly.
		/// Incomplete files win over every type icon.
		/// </summary>
		public static string GetFileIcon(string filename)
		{
			filename = filename.ToLower();

			if (TaskDownloadUtil.IsIncompleteFile(filename))
				return "incomplete3.png";
			if (VerifyUtil.IsVerifyFile(filename))
				return "type_par.png";
			if (FileNameUtil.IsArchiveFile(filename))
				return "compress.gif";
			if (IsAnyExtension(filename, NntpUtil.ExtensionOtherCompressed))
				return "compress.gif";
			if (IsAnyExtension(filename, NntpUtil.ExtensionAudio))
				return "audio.gif";
			if (IsAnyExtension(filename, NntpUtil.ExtensionImage))
				return "picture.gif";
			if (IsAnyExtension(filename, NntpUtil.ExtensionMovie))
				return "film.gif";
			if (IsAnyExtension(filename, NntpUtil.ExtensionNFO))
				return "comment.gif";
			if (IsAnyExtension(filename, NntpUtil.ExtensionDOC))
				return "type_text.png";
			if (IsAnyExtension(filename, NntpUtil.ExtensionNZB))
				return "type_nzb.png";

			return "type_unknown.png";
		}

		/// <summary>
		/// Tries every '.' that is followed by a letter, so extensions in the middle of a subject
		/// also count. For example, "song.mp3 (1/5)" matches "mp3", but "file.mp3x" does not. The
		/// loop stops one short of the end so that subject[i + 1] stays in range.
		/// </summary>
		public static bool IsAnyExtension(string subject, string[] extensions)
		{
			for (int i = 0; i < subject.Length - 1; i++)
			{
				if (subject[i] == '.' && char.IsLetter(subject[i + 1]))
				{
					foreach (string extension in extensions)
					{
						if (IsExtension(subject, i + 1, extension))
							return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// The extension must fit in the string, match exactly, and be followed by the end of the
		/// string or a non-letter.
		/// </summary>
		private static bool IsExtension(string subject, int idx, string ext)
		{
			if (idx + ext.Length > subject.Length)
				return false;

			for (int i = 0; i < ext.Length; i++)
			{
				if (subject[idx + i] != ext[i])
					return false;
			}

			idx += ext.Length;

			return idx >= subject.Length || !char.IsLetter(subject, idx);
		}
	}
}
