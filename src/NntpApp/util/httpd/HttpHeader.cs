using System;
using System.Collections.Generic;

namespace NntpApp.util.httpd
{
	/// <summary>
	/// Header fields of a request or response, in the order they were added. Names are matched
	/// without regard to case; a name may occur more than once (e.g. Cookie).
	/// </summary>
	public class HttpHeader
	{
		private List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		/// <summary>
		/// Reading gives the first value or null; setting replaces all values of the name.
		/// </summary>
		public string this[string name]
		{
			get { return Get(name); }
			set { Set(name, value); }
		}

		public string Get(string name)
		{
			foreach (KeyValuePair<string, string> field in fields)
			{
				if (string.Equals(field.Key, name, StringComparison.OrdinalIgnoreCase))
					return field.Value;
			}
			return null;
		}

		public List<string> GetAll(string name)
		{
			List<string> values = new List<string>();
			foreach (KeyValuePair<string, string> field in fields)
			{
				if (string.Equals(field.Key, name, StringComparison.OrdinalIgnoreCase))
					values.Add(field.Value);
			}
			return values;
		}

		public void Set(string name, string value)
		{
			fields.RemoveAll(delegate(KeyValuePair<string, string> field)
			{
				return string.Equals(field.Key, name, StringComparison.OrdinalIgnoreCase);
			});
			if (value != null)
				Add(name, value);
		}

		internal void Add(string name, string value)
		{
			fields.Add(new KeyValuePair<string, string>(name, value));
		}

		internal IEnumerable<KeyValuePair<string, string>> Fields
		{
			get { return fields; }
		}
	}
}
