/*
 * Represents one post split across numbered parts as a single article. Parts are collected through
 * Add, which folds each part's size, date and message ID into the combined article. The article
 * counts as complete once the number of stored parts equals the expected total. Serialize writes
 * the base article, the two subject strings, the total and then each part with its number, and
 * Deserialize reads them back in the same order.
 */
using System;
using System.IO;
using NntpApp.util;

namespace NntpApp.nntp
{
	public class ArticleMultipart : Article
	{
		public string SubjectBegin;
		public string SubjectEnd;
		public int TotalParts;
		public Map<int, Article> Parts = new Map<int, Article>();
		
		public ArticleMultipart() {}

		/// <summary>
		/// Compares how many parts are stored with the expected total. For example, TotalParts 3
		/// with parts 1 and 2 stored gives false.
		/// </summary>
		public override bool IsComplete()
		{
			return TotalParts == Parts.Count;
		}
		public override bool IsMultipart()
		{
			return true;
		}

		public override int CountParts()
		{
			return TotalParts;
		}

		public override Article GetPart(int number)
		{
			return Parts[number];
		}

		/// <summary>
		/// Part numbers are 1-based. If parts {2,3} are stored, part 2 is returned. If no part is
		/// stored, the multipart article itself is returned.
		/// </summary>
		public Article GetFirstPart()
		{
			for (int i=1; i <= TotalParts; i++) {
				Article part = GetPart(i);
				if (part != null) return part;
			}
			return this;
		}

		public void Add(Article article, int number)
		{
			Article prev = Parts[number];
			if (prev != null) {
				// When a part with this number already exists, the larger of the two is kept. For
				// example, a stored 500-byte part is not replaced by a 400-byte one, while an
				// equal or smaller stored part is replaced.
				if (prev.Size > article.Size) return;
				Parts.Remove(number);
			}
			
			Parts[number] = article;
			
			MessageID = StringUtil.Min(MessageID, article.MessageID);
			Size += article.Size;
			Date = DateUtil.Max(article.Date, this.Date);
		}

		public override void Serialize(BinaryWriter w)
		{
			base.Serialize(w);
			SerializeUtil.WriteStringNull(w,SubjectBegin);
			SerializeUtil.WriteStringNull(w,SubjectEnd);
			w.Write(TotalParts);
			w.Write(Parts.Count);
			foreach (int number in Parts.Keys) {
				w.Write(number);
				Article part = Parts[number];
				part.Serialize(w);
			}
		}

		public override void Deserialize(BinaryReader r, int version)
		{
			base.Deserialize(r,version);
			SubjectBegin = r.ReadString();
			SubjectEnd = r.ReadString();
			TotalParts = r.ReadInt32();
			Parts.Clear();
			int parts = r.ReadInt32();
			for (int i=0; i < parts; i++) {
				int number = r.ReadInt32();
				// Each part is rebuilt as a plain Article and takes this article's IsUploadFile
				// flag.
				Article part = new Article();
				part.Deserialize(r,version);
				part.IsUploadFile = this.IsUploadFile;
				Parts[number] = part;
			}
		}

		public override void SerializeClear()
		{
			base.SerializeClear();
			TotalParts = 0;
			SubjectBegin = "";
			SubjectEnd = "";
			Parts.Clear();
		}
	}
}
