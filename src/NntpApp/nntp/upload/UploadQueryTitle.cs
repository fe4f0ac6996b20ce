/*
 * Reads at most the first 256 KiB (0x40000 bytes) of a linked page on a worker thread, takes the
 * text of its first title tag and hands it to the callback. Cancel only sets a volatile flag that
 * the thread checks before calling back, so the request itself still runs to its end.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using NntpApp.util;

namespace NntpApp.nntp.upload
{
	/// <summary>
	/// Fetches the page an upload link points to on a worker thread and reports the page's
	/// title (null when there is none); Cancel drops the report.
	/// </summary>
	public class UploadQueryTitle
	{
		public delegate void TitleDlg(string title);

		private const int MaxBytes = 0x40000;
		private static readonly Regex TitleTag = new Regex(@"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		private volatile bool canceled;
		private string link;
		private TitleDlg done;

		public UploadQueryTitle(string link, TitleDlg done)
		{
			this.link = link;
			this.done = done;
		}

		public void Start()
		{
			ThreadUtil.StartThread("UploadQueryTitle", delegate {
				string title = null;
				try {
					title = QueryTitle(link);
				} catch (Exception e) {
					AppLog.Log("UploadQueryTitle", e);
				}
				// Errors are logged and reported as a null title; a Cancel that comes after this
				// check does not stop the callback.
				if (!canceled) {
					done(title);
				}
			});
		}

		public void Cancel()
		{
			canceled = true;
		}

		private static string QueryTitle(string link)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(link);
			request.Timeout = 20000;
			using (WebResponse response = request.GetResponse())
			using (Stream stream = response.GetResponseStream()) {
				byte[] buffer = new byte[MaxBytes];
				int length = 0, n;
				// Reads until the stream ends or the buffer is full, so a title that lies past the
				// first 256 KiB is not found.
				while (length < buffer.Length && (n = stream.Read(buffer, length, buffer.Length - length)) > 0) {
					length += n;
				}
				Match m = TitleTag.Match(Encoding.UTF8.GetString(buffer, 0, length));
				if (!m.Success) {
					return null;
				}
				// Whitespace runs collapse to one space before entities are decoded, so ' A
				// &amp;\n B ' becomes 'A & B'.
				string title = HttpUtility.HtmlDecode(Regex.Replace(m.Groups[1].Value, @"\s+", " ")).Trim();
				return title.Length == 0 ? null : title;
			}
		}
	}
}
