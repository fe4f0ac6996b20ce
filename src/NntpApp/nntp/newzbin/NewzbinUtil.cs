using System;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.task;

namespace NntpApp.nntp.newzbin {
	/// <summary>
	/// Turns posts into NZB entries and NZB entries back into posts that are queued for download.
	/// </summary>
	public static class NewzbinUtil {
		/// <summary>The NZB entry of a post (one segment per part) in the given group.</summary>
		public static NewzbinFile.NFile Convert(Article article, string newsgroup) {
			NewzbinFile.NFile file = new NewzbinFile.NFile();
			file.Poster = article.Author;
			file.Date = article.Date;
			file.Subject = article.Subject;
			file.Groups.Add(newsgroup);
			if (article.IsMultipart()) {
				for (int i = 1; i <= article.CountParts(); i++) {
					Article part = article.GetPart(i);
					if (part != null) file.Segments.Add(ToSegment(part, i));
				}
			} else {
				file.Segments.Add(ToSegment(article, 1));
			}
			return file;
		}

		private static NewzbinFile.NSegment ToSegment(Article part, int number) {
			NewzbinFile.NSegment seg = new NewzbinFile.NSegment();
			seg.Number = number;
			seg.Bytes = part.Size;
			seg.MessageID = part.MessageID == null ? "" : part.MessageID.Trim().TrimStart('<').TrimEnd('>');
			return seg;
		}

		public static void ImportNewzbinFiles(NewzbinFile file, string path) {
			ImportNewzbinFiles(file.Files, path);
		}

		/// <summary>
		/// Makes a post of each NZB entry, its segments the parts, and queues them all for download
		/// into a folder named after the NZB file.
		/// </summary>
		public static void ImportNewzbinFiles(List<NewzbinFile.NFile> files, string path) {
			string title = FileNameUtil.GetFilenameWithoutExtension(FileNameUtil.GetFilenameWithoutFolder(path));
			Map<string, List<Article>> byGroup = new Map<string, List<Article>>();
			List<string> groups = new List<string>();
			foreach (NewzbinFile.NFile file in files) {
				Article article = ToArticle(file);
				List<Article> list = byGroup[article.Newsgroup];
				if (list == null) {
					list = new List<Article>();
					byGroup[article.Newsgroup] = list;
					groups.Add(article.Newsgroup);
				}
				list.Add(article);
			}
			foreach (string group in groups) {
				List<Article> list = byGroup[group];
				list.Sort(new Article.SortTransferQueue());
				new TaskDownload(group, path, title, list, true).Run();
			}
		}

		private static Article ToArticle(NewzbinFile.NFile file) {
			string group = file.Groups.Count > 0 ? file.Groups[0] : "";
			ArticleMultipart article = new ArticleMultipart();
			article.Subject = file.Subject;
			article.Author = file.Poster;
			article.Date = file.Date;
			article.Newsgroup = group;
			foreach (NewzbinFile.NSegment seg in file.Segments) {
				Article part = new Article();
				part.MessageID = "<" + seg.MessageID + ">";
				part.Size = seg.Bytes;
				part.Subject = file.Subject;
				part.Author = file.Poster;
				part.Date = file.Date;
				part.Newsgroup = group;
				article.Add(part, seg.Number);
				if (seg.Number > article.TotalParts) article.TotalParts = seg.Number;
			}
			return article;
		}
	}
}
