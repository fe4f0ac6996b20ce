/*
 * Static helpers that turn articles, threads (Garnefen) and newsgroups into what the screens show:
 * size, date and author text, XTextStyle values with colour and sort index, XImage icons with
 * state overlays, and ordered lists. The extension test feeds the file icon and the image test;
 * the text and image tests decide the article icon; the erotic test shapes newsgroup and
 * movie-thread icons. The star icons are built from the 0–5 rating number. Newsgroup tests read
 * the shared index NewsgroupList.AllGroups, and the download path comes from AppConfig.Instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using NntpApp.nntp;
using NntpApp.nntp.server;

namespace NntpApp.util
{
	/// <summary>
	/// Formatting, icons and tests of articles, threads and newsgroups shared by the screens.
	/// </summary>
	public static class NntpUtil
	{
		#region Extensions
		/// <summary>
		/// Extensions are lower case and have no dot, because IsAnyExtension lowercases the text
		/// and matches right after a dot.
		/// </summary>
		public static readonly string[] ExtensionAudio = { "mp3", "ogg", "wma", "wav", "flac", "m4a", "aac", "ape", "mpc" };
		public static readonly string[] ExtensionImage = { "jpg", "jpeg", "gif", "png", "bmp", "tif", "tiff" };
		public static readonly string[] ExtensionMovie = { "avi", "mpg", "mpeg", "wmv", "mkv", "mp4", "mov", "divx", "xvid", "m2ts", "ts", "vob", "flv" };
		public static readonly string[] ExtensionNZB = { "nzb" };
		public static readonly string[] ExtensionNFO = { "nfo" };
		public static readonly string[] ExtensionDOC = { "txt", "doc", "pdf", "rtf", "htm", "html" };
		public static readonly string[] ExtensionOtherCompressed = { "zip", "7z", "gz", "tgz", "bz2", "ace", "arj" };

		/// <summary>
		/// Whether the text (a subject or file name) holds a file name ending in one of the
		/// extensions: a dot, the extension, then no further letter.
		/// </summary>
		public static bool IsAnyExtension(string subject, string[] extensions)
		{
			if (subject == null) return false;
			string s = subject.ToLower();
			// The loop stops one before the end because a dot needs a character after it. For
			// "file.jpg", i = 4 matches "jpg", end = 8 equals the length, so it is true. For
			// "x.jpgs", end = 5 lands on the letter 's', so it is false. A quote or space after
			// the extension still counts as a match.
			for (int i = 0; i < s.Length - 1; i++)
			{
				// Dots with no letter or digit after them, as in "..." or "1. ", cannot start an
				// extension.
				if (s[i] != '.' || !char.IsLetterOrDigit(s[i + 1])) continue;
				foreach (string ext in extensions)
				{
					// When less text is left than the extension needs, the shorter piece differs
					// from it, and end <= s.Length guards the index.
					if (string.CompareOrdinal(s, i + 1, ext, 0, ext.Length) != 0) continue;
					int end = i + 1 + ext.Length;
					if (end <= s.Length && (end == s.Length || !char.IsLetterOrDigit(s[end]))) return true;
				}
			}
			return false;
		}
		#endregion

		#region Formatting
		public static string FormatSize(long size)
		{
			// Sizes are divided by 1024 and printed with a '.' whatever the culture. For example,
			// 1023 gives "1023 B", 1536 gives "1.5 KB" and 3221225472 gives "3.00 GB". Negative
			// sizes fall into the byte branch.
			if (size < 1024) return size + " B";
			if (size < 1024 * 1024) return (size / 1024.0).ToString("0.0", CultureInfo.InvariantCulture) + " KB";
			if (size < 1024L * 1024 * 1024) return (size / (1024.0 * 1024)).ToString("0.0", CultureInfo.InvariantCulture) + " MB";
			return (size / (1024.0 * 1024 * 1024)).ToString("0.00", CultureInfo.InvariantCulture) + " GB";
		}

		/// <summary>
		/// The size right-aligned, sortable by bytes, grey when small.
		/// </summary>
		public static XTextStyle FormatSizeStyle(long size)
		{
			XTextStyle style = new XTextStyle(FormatSize(size));
			// The sort index counts whole kilobytes and is capped at int.MaxValue so the cast
			// cannot wrap, which means every size under 1 KB sorts as 0. Anything under 1 MB is
			// greyed.
			style.SortIndex = (int)Math.Min(int.MaxValue, size / 1024);
			if (size < 1024 * 1024) style.Color = XColor.DimGray;
			return style;
		}

		/// <summary>
		/// Today's dates show the time only, others day and month with the time.
		/// </summary>
		public static string FormatDate(DateTime date)
		{
			// DateTime.MinValue stands for no date and gives the empty text. The comparison with
			// Today uses the date part as given, with no conversion of its kind.
			if (date == DateTime.MinValue) return "";
			if (date.Date == DateTime.Today) return date.ToString("HH:mm");
			return date.ToString("dd.MM. HH:mm");
		}

		public static string FormatDateYear(DateTime date)
		{
			if (date == DateTime.MinValue) return "";
			return date.ToString("dd.MM.yyyy");
		}

		public static string FormatDateShort(DateTime date)
		{
			if (date == DateTime.MinValue) return "";
			return date.ToString("dd.MM.");
		}

		public static string FormatDateSeconds(DateTime date)
		{
			return date.ToString("dd.MM.yyyy HH:mm:ss");
		}

		public static string FormatTime(DateTime date)
		{
			return date.ToString("HH:mm");
		}

		/// <summary>
		/// "Name &lt;mail&gt;" and "mail (Name)" show as Name; a bare address as its part before @.
		/// </summary>
		public static string FormatAuthor(string author)
		{
			if (StringUtil.IsEmpty(author)) return "";
			string a = author.Trim();
			Match m = Regex.Match(a, "^\"?([^\"<]*?)\"?\\s*<[^>]*>$");
			if (m.Success && m.Groups[1].Value.Length > 0) return m.Groups[1].Value;
			m = Regex.Match(a, "^[^\\s(]+\\s*\\(([^)]+)\\)$");
			if (m.Success) return m.Groups[1].Value;
			// A bare address, with or without brackets, gives its part before '@'. Text that
			// matches none of the patterns comes back trimmed.
			m = Regex.Match(a, "^<?([^@<>\\s]+)@[^>]*>?$");
			if (m.Success) return m.Groups[1].Value;
			return a;
		}

		/// <summary>
		/// An author a search for uploads can use: not empty and not a placeholder.
		/// </summary>
		public static bool IsValidAuthor(string author)
		{
			if (StringUtil.IsEmpty(author)) return false;
			// The formatted name is checked, lower case: names under two characters and the listed
			// placeholders are rejected.
			string a = FormatAuthor(author).Trim().ToLower();
			return a.Length >= 2 && a != "anonymous" && a != "unknown" && a != "yenc@power-post.org";
		}

		public static string GetUploaderQuery(string author)
		{
			// This builds the search term author:"Name" from the formatted name.
			return "author:\"" + FormatAuthor(author) + "\"";
		}

		/// <summary>
		/// alt.binaries.* shows as a.b.*.
		/// </summary>
		public static XTextStyle FormatNewsgroup(string newsgroup)
		{
			if (StringUtil.IsEmpty(newsgroup)) return new XTextStyle("");
			string s = newsgroup;
			// Only the exact lower-case prefix is shortened: "alt.binaries.x" becomes "a.b.x".
			if (s.StartsWith("alt.binaries.")) s = "a.b." + s.Substring("alt.binaries.".Length);
			return new XTextStyle(s);
		}

		/// <summary>
		/// The subject, grey for a reply or an incomplete file.
		/// </summary>
		public static XTextStyle FormatSubject(Article article)
		{
			XTextStyle style = new XTextStyle(article.Subject ?? "");
			// A reply is a subject that starts with "Re:" in any case.
			if (!article.IsComplete() || (article.Subject != null && article.Subject.StartsWith("Re:", StringComparison.OrdinalIgnoreCase)))
				style.Color = XColor.DimGray;
			return style;
		}

		public static XTextStyle GetThreadTitle(Garnefen thread)
		{
			XTextStyle style = new XTextStyle(thread.NiceTitle ?? "");
			if (thread.GetState() == ViewState.Seen) style.Color = XColor.DimGray;
			return style;
		}
		#endregion

		#region Tests
		public static bool IsMaybeTextMessage(Article article)
		{
			// A message counts as text when it is under 10000 bytes, is not an image, and has at
			// most one part.
			return article.Size < 10000 && !IsMaybeImageMessage(article) && (!article.IsMultipart() || article.CountParts() <= 1);
		}

		public static bool IsMaybeImageMessage(Article article)
		{
			return article.IsComplete() && IsAnyExtension(article.Subject, ExtensionImage);
		}

		/// <summary>
		/// Like IsMaybeImageMessage, but incomplete image files count too.
		/// </summary>
		public static bool IsMaybeImageMessageRelaxed(Article article)
		{
			return IsAnyExtension(article.Subject, ExtensionImage);
		}

		public static bool CanDownload(Article article)
		{
			// An article can be downloaded again unless it is already waiting or downloading.
			ViewState state = article.GetState();
			return state != ViewState.Requested && state != ViewState.Download;
		}

		/// <summary>
		/// An empty list gives true, and the same holds for OnlyUploadGarnefens.
		/// </summary>
		public static bool OnlyUploadArticles(List<Article> articles)
		{
			foreach (Article a in articles)
				if (!a.IsUploadFile) return false;
			return true;
		}

		public static bool OnlyUploadGarnefens(List<Garnefen> threads)
		{
			foreach (Garnefen g in threads)
				if (!g.FlagUpload) return false;
			return true;
		}

		/// <summary>
		/// These words are matched anywhere in the lowercased name, so any group name that contains
		/// one of them counts.
		/// </summary>
		private static readonly string[] eroticWords = { "erotica", "erotic", "sex", "xxx", "nude", "porn", "pictures.erotica" };

		public static bool IsEroticNewsgroup(string newsgroup)
		{
			if (StringUtil.IsEmpty(newsgroup)) return false;
			// The index's categories decide first; when the group is unknown or not in an erotic
			// category, the name words decide.
			Newsgroup g = NewsgroupList.AllGroups.Find(newsgroup);
			if (g != null && g.CategoryIDs != null &&
				(Array.IndexOf(g.CategoryIDs, PresetGroupCategory.BinaryEroticImage.ID) >= 0 || Array.IndexOf(g.CategoryIDs, PresetGroupCategory.BinaryEroticVideo.ID) >= 0))
				return true;
			string n = newsgroup.ToLower();
			foreach (string w in eroticWords)
				if (n.Contains(w)) return true;
			return false;
		}

		public static bool IsImageNewsgroup(string newsgroup)
		{
			if (StringUtil.IsEmpty(newsgroup)) return false;
			string n = newsgroup.ToLower();
			return n.Contains("pictures") || n.Contains(".pics") || n.Contains("images") || n.Contains("photos");
		}

		public static List<Newsgroup> RemoveEroticNewsgroups(List<Newsgroup> groups)
		{
			List<Newsgroup> ret = new List<Newsgroup>();
			foreach (Newsgroup g in groups)
				if (!IsEroticNewsgroup(g.Name)) ret.Add(g);
			return ret;
		}

		/// <summary>
		/// Whether more than half of the category's groups are erotic.
		/// </summary>
		public static bool ContainsMainlyEroticNewsgroups(NewsgroupList.Category category)
		{
			// System categories carry their own flag. Others need a strict majority: 3 of 5 gives
			// 6 > 5, true, while 2 of 4 gives 4 > 4, false.
			SystemCategory sc = category as SystemCategory;
			if (sc != null) return sc.IsErotic;
			if (category.Newsgroups.Count == 0) return false;
			int erotic = 0;
			foreach (string name in category.Newsgroups)
				if (IsEroticNewsgroup(name)) erotic++;
			return erotic * 2 > category.Newsgroups.Count;
		}

		/// <summary>
		/// The group's size relative to the busiest group of the index, 0 to 100.
		/// </summary>
		public static int GetNewsgroupSize(Newsgroup group)
		{
			// The divisor is the larger of the busiest group and this group, so the result stays
			// at or below 100, and 100L keeps the product from overflowing. For example, activity
			// 50 against a top of 200 gives 25.
			if (group == null || group.Activity <= 0) return 0;
			List<Newsgroup> top = NewsgroupList.AllGroups.GetTopNewsgroups(1);
			int max = top.Count > 0 ? Math.Max(top[0].Activity, group.Activity) : group.Activity;
			return (int)(100L * group.Activity / max);
		}
		#endregion

		#region Icons
		public static XImage GetFileIcon(string filename)
		{
			if (filename == null) return XImage.TypeUnknown;
			string f = filename.ToLower();
			// The order of the checks matters. PAR and SFV files come first. Then RAR volumes
			// ".rar", ".r00" and ".001" are matched only at the end of the name, while the other
			// extensions match anywhere, so "a.mp3 b.jpg" gives Audio.
			if (f.EndsWith(".par2") || f.EndsWith(".sfv")) return XImage.PAR;
			if (Regex.IsMatch(f, "\\.(rar|r\\d\\d|\\d\\d\\d)$")) return XImage.Compressed;
			if (IsAnyExtension(f, ExtensionOtherCompressed)) return XImage.Compressed;
			if (IsAnyExtension(f, ExtensionAudio)) return XImage.Audio;
			if (IsAnyExtension(f, ExtensionImage)) return XImage.Image;
			if (IsAnyExtension(f, ExtensionMovie)) return XImage.Movie;
			if (IsAnyExtension(f, ExtensionNFO)) return XImage.Info;
			if (IsAnyExtension(f, ExtensionDOC)) return XImage.TypeText;
			if (IsAnyExtension(f, ExtensionNZB)) return XImage.NZB;
			return XImage.TypeUnknown;
		}

		/// <summary>
		/// The file's icon with the article's download state drawn over it.
		/// </summary>
		public static XImage GetArticleIcon(Article article, bool useArticleStatus, Garnefen thread)
		{
			// XImage values are combined as flags with '|'. The base icon is Text for small text
			// messages, else the file icon of the subject.
			XImage image = IsMaybeTextMessage(article) ? XImage.Text : GetFileIcon(article.Subject);
			if (article.IsUploadFile) image |= XImage.Upload;
			if (!useArticleStatus) return image;
			ViewState state = article.GetState();
			// Overlays follow a priority order: downloaded or opened, then requested, then
			// downloading, then incomplete.
			if (state == ViewState.Downloaded || state == ViewState.Opened) return image | XImage.Downloaded;
			if (state == ViewState.Requested) return image | XImage.Requested;
			if (state == ViewState.Download) return image | XImage.StatusWorking;
			if (!article.IsComplete() || state == ViewState.Incomplete) return image | XImage.StatusIncomplete;
			return image;
		}

		/// <summary>
		/// The thread's kind (ThreadType, else its files), with its state when wanted.
		/// </summary>
		public static XImage GetThreadIcon(Garnefen thread, bool showState, bool showUpload)
		{
			if (thread == null) return XImage.TypeUnknown;
			XImage image;
			// ThreadTypeContainsPar is tested as a flag. Masking with ThreadTypeContainsPar - 1
			// keeps the lower bits, which hold the kind from 1 to 4, so the switch sees the kind
			// without the PAR flag.
			bool par = (thread.ThreadType & Garnefen.ThreadTypeContainsPar) != 0;
			switch (thread.ThreadType & (Garnefen.ThreadTypeContainsPar - 1))
			{
				case 1: image = XImage.Image; break;
				case 2: image = par ? XImage.AudioPar : XImage.Audio; break;
				case 3: image = NntpUtil.IsEroticNewsgroup(thread.Newsgroup) ? XImage.MovieErotic : XImage.Movie; break;
				case 4: image = par ? XImage.CompressedPar : XImage.Compressed; break;
				// Threads of no known kind show NFO, then thumbnails, then PAR, and NZB otherwise.
				default:
					if (thread.IsNfo) image = XImage.Info;
					else if (thread.FlagContainsThumbnails) image = XImage.Image;
					else if (par) image = XImage.PAR;
					else image = XImage.NZB;
					break;
			}
			if (showUpload && thread.FlagUpload) image |= XImage.Upload;
			// The working overlay marks a thread being updated or deleted.
			if (showState && (thread.FlagUpdating || thread.FlagDeleting)) image |= XImage.StatusWorking;
			return image;
		}

		public static XImage GetNewsgroupIcon(Newsgroup group)
		{
			// Category pseudo-groups and directory entries show as folders before any name test.
			if (group is CategoryNewsgroup) return XImage.Folder;
			if (group.NewsgroupType == "directory") return XImage.Folder;
			return GetNewsgroupIcon(group.Name);
		}

		public static XImage GetNewsgroupIcon(string newsgroup)
		{
			if (IsEroticNewsgroup(newsgroup)) return XImage.BinEroticImages;
			// A Newsgroup is made from the name only so the filters can run on it; the first
			// filter that accepts it wins, with erotic checked before all of them.
			Newsgroup g = new Newsgroup(newsgroup);
			if (NewsgroupFilter.Movies.Filter(g, false)) return XImage.BinVideo;
			if (NewsgroupFilter.Music.Filter(g, false)) return XImage.BinMusic;
			if (NewsgroupFilter.Games.Filter(g, false)) return XImage.BinGames;
			if (NewsgroupFilter.Applications.Filter(g, false)) return XImage.BinSoftware;
			if (NewsgroupFilter.AllBinaries.Filter(g, false)) return XImage.BinOther;
			return XImage.Newsgroup;
		}

		/// <summary>
		/// Ratings run from 0 to 100; 0 to 5 stars.
		/// </summary>
		public static int GetThreadRatingInt(int avgRating)
		{
			// A negative rating means unrated and gives 0 stars. For example, 50 gives 60 / 20 =
			// 3, 89 gives 4, and 90 or 100 give 5; ratings of 0 to 9 give 0.
			if (avgRating < 0) return 0;
			return Math.Min(5, (avgRating + 10) / 20);
		}

		public static XImage GetThreadRatingStars(Garnefen thread)
		{
			if (thread.AvgRating < 0) return thread.NumComments > 0 ? XImage.RatingComments : XImage.RatingX;
			// The star images are taken by offset from RatingX: 0 or 1 stars give RatingX + 2 and
			// 5 stars give RatingX + 6. An unrated thread shows the comments icon when it has
			// comments.
			return XImage.RatingX + 2 + Math.Max(0, GetThreadRatingInt(thread.AvgRating) - 1);
		}

		public static XImage GetThreadRatingStarsSmall(int numComments, int avgRating)
		{
			if (avgRating < 0) return numComments > 0 ? XImage.RatingComments_S : XImage.RatingX_S;
			return XImage.RatingX_S + 2 + Math.Max(0, GetThreadRatingInt(avgRating) - 1);
		}

		public static XImage GetUploadRatingStars(NntpApp.nntp.upload.Upload upload)
		{
			// Uploads pass no comments, so an unrated upload always shows RatingX_S.
			return GetThreadRatingStarsSmall(0, upload.Rating);
		}

		/// <summary>
		/// A comment's rating: 0 bad, 50 neutral, 100 good, as the web pages show it.
		/// </summary>
		public static XImage GetRatingIcon(int rating)
		{
			// Ratings from 0 to 24 are bad, 25 to 74 neutral, and 75 and above good.
			if (rating < 25) return XImage.RatingBad;
			if (rating < 75) return XImage.RatingNeutral;
			return XImage.RatingGood;
		}
		#endregion

		#region Sorting
		public static void SortArticles(List<Article> list, string column, bool down)
		{
			// An unknown column sorts by subject. Descending order is the ascending sort reversed.
			if (column == "size") list.Sort(new Article.SortSize());
			else if (column == "date") list.Sort(new Article.SortDate());
			else if (column == "author") list.Sort(new Article.SortAuthor());
			else if (column == "parts") list.Sort(new Article.SortParts());
			else Article.SortBySubject(list);
			if (down) list.Reverse();
		}

		public static void SortGarnefens(List<Garnefen> list, string column, bool down)
		{
			// Several column names share one comparer, such as "date", "NewDate" and "last".
			if (column == "size") list.Sort(new Garnefen.SortSize());
			else if (column == "count" || column == "files") list.Sort(new Garnefen.SortCount());
			else if (column == "date" || column == "NewDate" || column == "last") list.Sort(new Garnefen.SortLastDate());
			else if (column == "rating") list.Sort(new Garnefen.SortRating());
			else if (column == "newsgroup") list.Sort(new Garnefen.SortNewsgroup());
			else list.Sort(new Garnefen.SortNiceTitle());
			if (down) list.Reverse();
		}
		#endregion

		/// <summary>
		/// Where a file of the article goes: the download folder, with a subfolder for the
		/// newsgroup and one for the thread when the settings ask for them.
		/// </summary>
		public static string GetDownloadPath(Article article, string newsgroup, string fileName, string threadTitle)
		{
			// The settings choose the folder from the article's newsgroup and the thread title.
			// The file name goes through FixDownloadFilename before it is joined to the folder.
			string folder = AppConfig.Instance.GetDownloadFolder(article, article.GetNewsgroup(newsgroup), threadTitle);
			return Path.Combine(folder, FileNameUtil.FixDownloadFilename(fileName));
		}
	}
}
