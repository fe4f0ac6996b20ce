using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NntpApp.nntp
{
	/// <summary>
	/// Asks the news server for articles (HEAD, ARTICLE, BODY by message ID within their group),
	/// a group's overview (OVER, else XOVER) and posts messages (POST). Each call borrows a
	/// connection of the pool; the priority tells how urgent the caller is.
	/// </summary>
	public class NntpClient
	{
		/// <summary>
		/// Urgency, lowest first: background work, downloads, then what the user waits for.
		/// </summary>
		public enum Priority
		{
			Background,
			LOW,
			DOWNLOAD,
			Normal,
			FOREGROUND,
			User,
			UI
		}

		private readonly Priority priority;
		private bool flatrate;
		private volatile NntpConnection current;

		public NntpClient(Priority priority)
		{
			this.priority = priority;
		}

		internal NntpClient(Priority priority, bool flatrate) : this(priority)
		{
			this.flatrate = flatrate;
		}

		#region Articles
		/// <summary>
		/// The header lines of the article, one per line.
		/// </summary>
		public string GetArticleHeader(string group, string messageID, bool isUpload)
		{
			return join(fetch(group, "HEAD", messageID, isUpload, 221));
		}

		/// <summary>
		/// Header, empty line and body of the article.
		/// </summary>
		public string GetArticleComplete(string group, string messageID, bool isUpload)
		{
			return join(fetch(group, "ARTICLE", messageID, isUpload, 220));
		}

		/// <summary>
		/// The raw lines of the article's body, undecoded.
		/// </summary>
		internal List<byte[]> GetArticleBody(string group, string messageID, bool isUpload)
		{
			return fetch(group, "BODY", messageID, isUpload, 222);
		}

		private List<byte[]> fetch(string group, string command, string messageID, bool isUpload, int okCode)
		{
			if (messageID == null) throw new ArgumentNullException("messageID");
			string id = messageID.StartsWith("<") ? messageID : "<" + messageID + ">";
			return run(isUpload, delegate(NntpConnection c)
			{
				if (group != null && c.CurrentGroup != group)
				{
					try { c.SelectGroup(group); }
					catch (NntpException) { c.CurrentGroup = null; }
				}
				NntpConnection.Status s = c.Command(command + " " + id);
				if (s.Code != okCode) throw new NntpException(s.Code, command + " " + id + ": " + s.Text);
				return c.ReadBlock();
			});
		}
		#endregion

		#region Groups
		/// <summary>
		/// Number of articles, first and last article number of the group (GROUP).
		/// </summary>
		public long[] SelectGroup(string group)
		{
			return run(false, delegate(NntpConnection c) { return c.SelectGroup(group); });
		}

		/// <summary>
		/// The overview lines of the articles first to last of the group (RFC 3977 OVER, or XOVER
		/// of older servers), each split into its tab-separated fields: number, subject, from,
		/// date, message-id, references, bytes, lines.
		/// </summary>
		public List<string[]> GetOverview(string group, long first, long last)
		{
			return run(false, delegate(NntpConnection c)
			{
				if (c.CurrentGroup != group) c.SelectGroup(group);
				string range = first + "-" + last;
				NntpConnection.Status s = c.Command("OVER " + range);
				if (s.Code == 500 || s.Code == 501) s = c.Command("XOVER " + range);
				List<string[]> ret = new List<string[]>();
				if (s.Code == 423) return ret;
				if (s.Code != 224) throw new NntpException(s.Code, "OVER " + range + ": " + s.Text);
				foreach (byte[] line in c.ReadBlock())
					ret.Add(NntpConnection.Latin1.GetString(line).Split('\t'));
				return ret;
			});
		}
		#endregion

		/// <summary>
		/// Posts a message (header lines, empty line, body lines) to the group.
		/// </summary>
		public void PostMessage(string group, string[] message)
		{
			run(false, delegate(NntpConnection c)
			{
				NntpConnection.Status s = c.Command("POST");
				if (s.Code != 340) throw new NntpException(s.Code, "posting to " + group + " not allowed: " + s.Text);
				c.WriteBlock(message);
				s = c.ReadStatus();
				if (s.Code != 240) throw new NntpException(s.Code, "posting to " + group + " failed: " + s.Text);
				return true;
			});
		}

		/// <summary>
		/// Closes the connection of a running call, so it ends at once with an error.
		/// </summary>
		internal void Abort()
		{
			NntpConnection c = current;
			if (c != null) c.Dispose();
		}

		private delegate T Work<T>(NntpConnection c);

		private T run<T>(bool isUpload, Work<T> work)
		{
			NewsServer server = NewsServerList.Instance.GetServer(isUpload, flatrate);
			NntpConnection c = NntpConnectionPool.Instance.Get(server, priority);
			current = c;
			try
			{
				T result = work(c);
				NntpConnectionPool.Instance.Release(c);
				return result;
			}
			catch (NntpException e)
			{
				// An error answer leaves the connection usable.
				if (c.IsOpen && e.Code > 0) NntpConnectionPool.Instance.Release(c);
				else NntpConnectionPool.Instance.Drop(c);
				throw;
			}
			catch (Exception)
			{
				NntpConnectionPool.Instance.Drop(c);
				throw;
			}
			finally
			{
				current = null;
			}
		}

		private static string join(List<byte[]> lines)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte[] l in lines)
				sb.Append(NntpConnection.Latin1.GetString(l)).Append("\r\n");
			return sb.ToString();
		}
	}
}
