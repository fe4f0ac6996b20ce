using System.Text;

namespace NntpApp.util
{
	/// <summary>
	/// Escaping for the web interface: HTML text and attributes, and form/URL encoding.
	/// </summary>
	public partial class HttpUtil
	{
		#region Escaping

		/// <summary>
		/// Escapes a string for HTML text and attribute values.
		/// </summary>
		public static string Escape(string str)
		{
			if (str == null)
				return "";

			StringBuilder sb = new StringBuilder(str.Length + 16);
			foreach (char ch in str)
			{
				switch (ch)
				{
					case '&': sb.Append("&amp;"); break;
					case '<': sb.Append("&lt;"); break;
					case '>': sb.Append("&gt;"); break;
					case '"': sb.Append("&quot;"); break;
					case '\'': sb.Append("&#39;"); break;
					default: sb.Append(ch); break;
				}
			}
			return sb.ToString();
		}

		public static string UrlEncode(string str)
		{
			return UrlEncode(str, Encoding.UTF8);
		}

		/// <summary>
		/// Form encoding of a string in the given character set: letters, digits and "-_.*" stay,
		/// a space becomes '+', every other byte becomes %XX.
		/// </summary>
		public static string UrlEncode(string str, Encoding encoding)
		{
			if (str == null)
				return "";

			StringBuilder sb = new StringBuilder(str.Length * 2);
			foreach (byte b in encoding.GetBytes(str))
			{
				char ch = (char)b;
				if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9') ||
					ch == '-' || ch == '_' || ch == '.' || ch == '*')
					sb.Append(ch);
				else if (ch == ' ')
					sb.Append('+');
				else
					sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		#endregion
	}
}
