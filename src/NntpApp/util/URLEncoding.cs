using System;
using System.Text;

namespace NntpApp.util
{
	/// <summary>
	/// Encodes text for a URL query: letters, digits and "-_.~" stay, a space becomes '+' (or
	/// "%20"), every other character becomes the %XX of its bytes in the given encoding (UTF-8
	/// unless named).
	/// </summary>
	public static class URLEncoding
	{
		private const string Hex = "0123456789ABCDEF";

		public static string Encode(string s)
		{
			return Encode(s, true, Encoding.UTF8);
		}

		public static string Encode(string s, Encoding encoding)
		{
			return Encode(s, true, encoding);
		}

		public static string Encode(string s, bool spaceAsPlus, Encoding encoding)
		{
			if (s == null)
				return "";
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (byte b in encoding.GetBytes(s)) {
				char ch = (char)b;
				if ((ch >= 'a' && ch <= 'z') || (ch >= 'A' && ch <= 'Z') || (ch >= '0' && ch <= '9') || "-_.~".IndexOf(ch) >= 0) {
					sb.Append(ch);
				} else if (ch == ' ' && spaceAsPlus) {
					sb.Append('+');
				} else {
					sb.Append('%').Append(Hex[b >> 4]).Append(Hex[b & 0x0F]);
				}
			}
			return sb.ToString();
		}
	}
}
