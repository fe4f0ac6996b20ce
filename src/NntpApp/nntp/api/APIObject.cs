/*
 * Keeps named values in a list in the order each name was first set, then renders them as JSON
 * text on request. Set looks a name up and either appends it or overwrites its slot, so a name
 * appears at most once. ToJson walks the list, writing each name through AppendString and each
 * value through AppendValue.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace NntpApp.nntp.api
{
	/// <summary>
	/// The reply of a partner API command: named values, sent by APIServer as one JSON object
	/// with the names in the order they were set.
	/// </summary>
	public class APIObject
	{
		private List<KeyValuePair<string, object>> values = new List<KeyValuePair<string, object>>();

		public APIObject()
		{
		}

		/// <summary>
		/// Sets a value; setting a name again replaces its value in place.
		/// </summary>
		public void Set(string name, object value)
		{
			// Names are compared with ordinal, case-sensitive string equality, so "Id" and "id"
			// are separate entries.
			int index = values.FindIndex(delegate(KeyValuePair<string, object> v) { return v.Key == name; });
			if (index == -1)
				values.Add(new KeyValuePair<string, object>(name, value));
			else
				values[index] = new KeyValuePair<string, object>(name, value);
		}

		#region JSON

		public string ToJson()
		{
			StringBuilder sb = new StringBuilder("{");
			foreach (KeyValuePair<string, object> v in values)
			{
				// Anything beyond the opening brace means a pair was already written, so every
				// pair except the first gets a leading comma.
				if (sb.Length > 1)
					sb.Append(',');
				AppendString(sb, v.Key);
				sb.Append(':');
				AppendValue(sb, v.Value);
			}
			return sb.Append('}').ToString();
		}

		/// <summary>
		/// Null, booleans and numbers are written bare. Numbers use the invariant culture, so 1.5
		/// stays "1.5" under any locale. Every other type becomes a quoted string.
		/// </summary>
		private static void AppendValue(StringBuilder sb, object value)
		{
			if (value == null)
				sb.Append("null");
			else if (value is bool)
				sb.Append((bool)value ? "true" : "false");
			else if (value is int || value is long || value is short || value is byte || value is uint || value is ulong)
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			else if (value is double || value is float || value is decimal)
				sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
			else
				AppendString(sb, Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		private static void AppendString(StringBuilder sb, string str)
		{
			sb.Append('"');
			foreach (char ch in str)
			{
				switch (ch)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (ch < ' ')
							sb.Append("\\u").Append(((int)ch).ToString("x4"));
						else
							sb.Append(ch);
						break;
				}
			}
			sb.Append('"');
		}

		#endregion
	}
}
