/*
 * HTML helpers for the web pages: themed image tags, links, text shortening, and a thread-shared
 * cache of parsed page templates keyed by theme and name.
 */
using System;
using System.Collections.Generic;
using System.Text;

using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.web
{
	public class WebUtil
	{
		public WebUtil()
		{
		}

		public static string Image(string imgFile)
		{
			if (StringUtil.IsEmpty(imgFile))
				return "";

			// Image paths include the current theme's ID, so the same file name resolves per theme
			// under /res/.
			return "<img src=\"/res/" + WebTheme.Current.ID + "/" + imgFile + "\" border=\"0\"/>";
		}

		public static string Image(string imgFile, string altText)
		{
			if (StringUtil.IsEmpty(imgFile))
				return "";

			return "<img src=\"/res/" + WebTheme.Current.ID + "/" + imgFile + "\" alt=\"" + HttpUtil.Escape(altText) + "\" title=\"" + HttpUtil.Escape(altText) + "\" border=\"0\"/>";
		}

		/// <summary>
		/// Empty text gives "", and an empty link gives the text without an anchor.
		/// </summary>
		public static string Link(string link, string txt)
		{
			if (StringUtil.IsEmpty(txt))
				return "";

			if (StringUtil.IsEmpty(link))
				return txt;

			return "<a href=\"" + link + "\">" + txt + "</a>";
		}

		/// <summary>
		/// Text up to 25% over len is kept whole. Longer text is cut at len, or just before a space
		/// or punctuation mark found in the extra 25%. For example, with len 8 and a space at index
		/// 9, idx becomes 8, giving the first 8 characters plus "..".
		/// </summary>
		public static string LimitLength(string txt, int len)
		{
			if (StringUtil.IsEmpty(txt) || txt.Length <= len)
				return txt;

			int idx;

			int fallbackLen = (int)(len * 1.25);

			if (txt.Length <= fallbackLen)
				return txt;

			idx = len;

			for (int i = len; i < Math.Min(fallbackLen, txt.Length); i++)
			{
				char c = txt[i];

				if (char.IsWhiteSpace(c) || char.IsPunctuation(c))
				{
					idx = i - 1;
					break;
				}
			}

			return txt.Substring(0, idx) + "..";
		}

		private static Dictionary<string, Template> templateCache =
			new Dictionary<string, Template>();
			
		/// <summary>
		/// The cache is locked only around lookups and stores, so two threads missing the same key
		/// may both parse it and the last store is kept. A null parse result is returned but not
		/// cached, and missing data throws.
		/// </summary>
		public static Template GetTemplate(string name, string themeName)
		{
			string key = themeName + "/" + name;

			lock (templateCache)
			{
				if (templateCache.ContainsKey(key))
					return templateCache[key];
			}
			
			byte[] data = ResourceData.Instance.GetData(name + ".tpl", themeName);
			if (data != null)
			{
				string str = Encoding.UTF8.GetString(data);
				Template template = TemplateParser.ParseString(str, themeName);

				if (template != null)
				{
					lock (templateCache)
					{
						templateCache[key] = template;
					}
				}

				return template;
			}

			throw new Exception(string.Format("Template '{0}' not found", name));
		}

		/// <summary>
		/// Null becomes an empty nobr element.
		/// </summary>
		public static string Nobr(string str)
		{
			return "<nobr>" + (str == null ? "" : str) + "</nobr>";
		}
	}
}
