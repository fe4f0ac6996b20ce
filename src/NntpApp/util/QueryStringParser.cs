using System;
using System.Text;
using System.Web;

namespace NntpApp.util
{
	/// <summary>
	/// Splits a query string ("a=1&b=x%20y&flag") into its decoded names and values; a name
	/// without '=' gets the empty value, a repeated name keeps its last value.
	/// </summary>
	public static class QueryStringParser
	{
		public static Map<string, string> Parse(string query, Encoding encoding)
		{
			Map<string, string> result = new Map<string, string>();
			if (query == null) {
				return result;
			}
			foreach (string pair in query.Split('&')) {
				if (pair.Length == 0) {
					continue;
				}
				int eq = pair.IndexOf('=');
				string name = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? "" : pair.Substring(eq + 1);
				result[HttpUtility.UrlDecode(name, encoding)] = HttpUtility.UrlDecode(value, encoding);
			}
			return result;
		}
	}
}
