using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using NntpApp.par;

namespace NntpApp.nntp.verify {
	/// <summary>
	/// Verification files are parity files (PAR2, PAR 1.0) and check-sum lists (.sfv, .md5).
	/// Posts are told by the file name in their subject.
	/// </summary>
	public static class VerifyUtil {
		private static readonly Regex verifyName = new Regex(@"\.(par2|par|p\d\d|sfv|md5)$", RegexOptions.IgnoreCase);
		private static readonly Regex verifySubject = new Regex(@"\.(par2|par|p\d\d|sfv|md5)\b", RegexOptions.IgnoreCase);
		private static readonly Regex parSubject = new Regex(@"\.(par2|par|p\d\d)\b", RegexOptions.IgnoreCase);

		public static bool IsVerifyFile(string file) {
			return file != null && verifyName.IsMatch(file.Trim());
		}

		public static bool IsVerifyArticle(Article article) {
			return article.Subject != null && verifySubject.IsMatch(article.Subject);
		}

		public static bool IsParOrPar2Article(Article article) {
			return article.Subject != null && parSubject.IsMatch(article.Subject);
		}

		/// <summary>
		/// What identifies a verification file's set: the recovery set ID of a PAR2 file, else
		/// the MD5 of the file, as hex.
		/// </summary>
		public static string GetFileHash(string file) {
			if (Par2Util.IsPar2File(file)) {
				MD5Hash id = Par2Reader.GetRecoverySetID(file);
				if (id != null) return id.ToString();
			}
			using (MD5 md5 = MD5.Create())
			using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
				return ToHex(md5.ComputeHash(fs));
			}
		}

		internal static string ToHex(byte[] bytes) {
			StringBuilder sb = new StringBuilder(bytes.Length * 2);
			foreach (byte b in bytes) sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}
}
