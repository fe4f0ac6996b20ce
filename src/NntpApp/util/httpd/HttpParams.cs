using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NntpApp.util.httpd
{
	/// <summary>
	/// The parameters of a request: those of the query string, then those of a form body
	/// (application/x-www-form-urlencoded). A name given more than once keeps all its values,
	/// joined with ',' in the order given.
	/// </summary>
	public class HttpParams
	{
		private Dictionary<string, string> values = new Dictionary<string, string>();

		/// <summary>
		/// The value of a parameter, or null if the request has none of that name.
		/// </summary>
		public string this[string name]
		{
			get { return Get(name); }
		}

		public string Get(string name)
		{
			string value;
			return name != null && values.TryGetValue(name, out value) ? value : null;
		}

		internal void Parse(string encoded)
		{
			if (string.IsNullOrEmpty(encoded))
				return;

			foreach (string pair in encoded.Split('&'))
			{
				if (pair.Length == 0)
					continue;

				int eq = pair.IndexOf('=');
				string name = Decode(eq == -1 ? pair : pair.Substring(0, eq), true);
				string value = eq == -1 ? "" : Decode(pair.Substring(eq + 1), true);

				string old;
				values[name] = values.TryGetValue(name, out old) ? old + "," + value : value;
			}
		}

		/// <summary>
		/// Decodes %XX sequences (as UTF-8) and, in form data, '+' as a space.
		/// </summary>
		internal static string Decode(string str, bool plusIsSpace)
		{
			if (str.IndexOf('%') == -1 && (!plusIsSpace || str.IndexOf('+') == -1))
				return str;

			MemoryStream bytes = new MemoryStream(str.Length);
			for (int i = 0; i < str.Length; i++)
			{
				char ch = str[i];
				int hex;
				if (ch == '%' && i + 2 < str.Length &&
					int.TryParse(str.Substring(i + 1, 2), System.Globalization.NumberStyles.HexNumber, null, out hex))
				{
					bytes.WriteByte((byte)hex);
					i += 2;
				}
				else if (ch == '+' && plusIsSpace)
				{
					bytes.WriteByte((byte)' ');
				}
				else
				{
					int n = char.IsHighSurrogate(ch) && i + 1 < str.Length ? 2 : 1;
					byte[] b = Encoding.UTF8.GetBytes(str.Substring(i, n));
					bytes.Write(b, 0, b.Length);
					i += n - 1;
				}
			}
			return Encoding.UTF8.GetString(bytes.ToArray());
		}
	}
}
