/*
 * Parses an INI-style resource into maps of section name to key/value pairs, using "" for entries
 * before the first header. The bytes are decoded with an encoding named on the first line, and '#'
 * comments and blank lines are skipped. A "key == name" entry takes the value of name from the top
 * section when it holds one.
 */
using System;
using System.Text;
using NntpApp.nntp;
namespace NntpApp.util {
	public class XResourceFile {
		private XResourceFile() {
		}
		public static Map<String, Map<String, String>> Load(String file) {
			Map<String, Map<String, String>> ret = new Map<String, Map<String, String>>();
			try {
				byte[] data = ResourceData.Instance.GetData(file);
				Encoding encoding = GetEncoding(data);
				String s = encoding.GetString(data);
				String[] lines = StringUtil.SplitLines(s);
				Map<String, String> c = new Map<String, String>();
				Map<String, String> constant = c;
				String curSection = "";
				foreach (String lws in lines) {
					String line = lws.Replace("\r", "").Trim();

					if (line.StartsWith("#")) {
						continue;
					}
					if (StringUtil.IsEmpty(line)) {
						continue;
					}
					if (line.StartsWith("[") && line.EndsWith("]")) {
						// The open section's map is saved here before switching, since new maps
						// are not added when created; a repeated header reopens its saved map.
						ret[curSection] = c;

						curSection = line.Substring(1, line.Length - 2);
						c = ret[curSection];
						if (c == null) {
							c = new Map<String, String>();
						}
						continue;
					}
					// Splits at the first '=', so the value may itself contain '='; a first '=' that
					// starts "==" is left to the constant lookup below.
					int pos = line.IndexOf('=');
					if (pos != -1 && pos != line.IndexOf("==")) {
						String key = line.Substring(0, pos).Trim();
						String value = line.Substring(pos + 1).Trim();
						c[key] = value;
						continue;
					}
					int pos2 = line.IndexOf("==");
					if (pos2 != -1) {
						String key = line.Substring(0, pos2).Trim();
						String value = line.Substring(pos2 + 2).Trim();
						// constant is the top section's map, so only names defined there earlier
						// resolve; otherwise the name itself is kept.
						String constVal = constant[value];
						if (constVal != null) {
							value = constVal;
						}
						c[key] = value;
						continue;
					}
				}
				ret[curSection] = c;
				return ret;
			} catch (Exception e) {
				AppLog.Log("can not load resource file:" + file, e);
				// Any failure yields an empty map rather than null.
				return new Map<String, Map<String, String>>();
			}
		}
		private static Encoding GetEncoding(byte[] data) {
			try {
				StringBuilder sb = new StringBuilder();
				foreach (byte b in data) {
					if (b == 13 || b == 10) {
						break;
					}
					// Drops '#', spaces, control bytes and UTF-8 byte-order-mark bytes, so a first
					// line "# utf-8" gives "utf-8".
					if (b == '#' || b <= 32 || b == 0xef || b == 0xbb || b == 0xbf) {
						continue;
					}
					sb.Append((char)b);
				}
				String s = sb.ToString();
				if (StringUtil.IsEmpty(s)) {
					return Encoding.UTF8;
				}
				// An unknown name throws and falls back to UTF-8.
				return Encoding.GetEncoding(s);
			} catch (Exception) {
				return Encoding.UTF8;
			}
		}
	}
}
