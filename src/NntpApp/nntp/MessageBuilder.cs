using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace NntpApp.nntp
{
	/// <summary>
	/// Builds a news message (RFC 5536) to post: header lines, an empty line, the body lines.
	/// </summary>
	public class MessageBuilder
	{
		/// <summary>Body lines are wrapped at this width.</summary>
		public const int LineWidth = 76;

		private string from;
		private string subject;
		private string newsgroups;
		private string reference;
		private string[] content = new string[0];

		public void SetFrom(string name, string email)
		{
			from = string.IsNullOrEmpty(name) ? email : encodeWord(name) + " <" + email + ">";
		}

		public void SetSubject(string subject)
		{
			this.subject = subject;
		}

		public void SetNewsgroups(string newsgroups)
		{
			this.newsgroups = newsgroups;
		}

		/// <summary>
		/// Makes the message a reply to the message with the given message ID: its References are
		/// the parent's own References (from its header on the news server), then the parent's ID
		/// (RFC 5536 3.2.10).
		/// </summary>
		public void SetReference(string messageID)
		{
			string parent = messageID.StartsWith("<") ? messageID : "<" + messageID + ">";
			reference = parent;
			try
			{
				string header = new NntpClient(NntpClient.Priority.UI).GetArticleHeader(null, parent, false);
				Match m = Regex.Match(header, @"^References:(.*(?:\r\n[ \t].*)*)", RegexOptions.Multiline | RegexOptions.IgnoreCase);
				if (m.Success) reference = Regex.Replace(m.Groups[1].Value, @"\s+", " ").Trim() + " " + parent;
			}
			catch (Exception e)
			{
				AppLog.Log("MessageBuilder: References of " + parent, e);
			}
		}

		public void SetContent(string[] lines)
		{
			content = lines;
		}

		public string[] GetResult()
		{
			List<string> r = new List<string>();
			r.Add("From: " + from);
			r.Add("Newsgroups: " + newsgroups);
			r.Add("Subject: " + encodeWord(subject ?? ""));
			r.Add("Date: " + DateTime.UtcNow.ToString("ddd, dd MMM yyyy HH:mm:ss +0000", CultureInfo.InvariantCulture));
			if (reference != null) r.Add("References: " + reference);
			r.Add("MIME-Version: 1.0");
			r.Add("Content-Type: text/plain; charset=UTF-8");
			r.Add("Content-Transfer-Encoding: 8bit");
			r.Add("");
			foreach (string l in content) r.Add(utf8AsLatin1(l));
			return r.ToArray();
		}

		/// <summary>
		/// Wraps lines longer than LineWidth at the last space before it (or hard when there is
		/// none); quoted lines ("&gt;") are left as they are.
		/// </summary>
		public static string[] WrapLines(string[] lines)
		{
			List<string> r = new List<string>();
			foreach (string line in lines)
			{
				string l = line;
				if (l.StartsWith(">"))
				{
					r.Add(l);
					continue;
				}
				while (l.Length > LineWidth)
				{
					int cut = l.LastIndexOf(' ', LineWidth);
					if (cut <= 0) cut = LineWidth;
					r.Add(l.Substring(0, cut).TrimEnd());
					l = l.Substring(cut).TrimStart();
				}
				r.Add(l);
			}
			return r.ToArray();
		}

		/// <summary>
		/// The connection writes text as Latin-1 bytes; this turns UTF-8 text into the characters
		/// of its bytes, so the server gets UTF-8.
		/// </summary>
		private static string utf8AsLatin1(string s)
		{
			return NntpConnection.Latin1.GetString(Encoding.UTF8.GetBytes(s));
		}

		/// <summary>
		/// A header word with other than ASCII characters as RFC 2047 encoded word.
		/// </summary>
		private static string encodeWord(string s)
		{
			foreach (char c in s)
				if (c > 126) return "=?UTF-8?B?" + Convert.ToBase64String(Encoding.UTF8.GetBytes(s)) + "?=";
			return s;
		}
	}
}
