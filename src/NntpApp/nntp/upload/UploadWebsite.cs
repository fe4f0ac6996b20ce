using System;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp.upload
{
	/// <summary>
	/// A file host the service accepts upload links from, with its category and language.
	/// </summary>
	public class UploadWebsite
	{
		private static readonly XResource resources = new XResource("UploadWebsite");

		public string Name;
		public string Link;
		public string Category;
		public string Language;

		public string CategoryLocalized {
			get { return resources.Get("Category." + Category, Category ?? ""); }
		}

		/// <summary>
		/// The websites of the program's language and those of no language.
		/// </summary>
		public static List<UploadWebsite> FilterLanguage(List<UploadWebsite> websites)
		{
			List<UploadWebsite> list = new List<UploadWebsite>();
			foreach (UploadWebsite w in websites) {
				if (StringUtil.IsEmpty(w.Language) || string.Compare(w.Language, Settings.Language, true) == 0) {
					list.Add(w);
				}
			}
			return list;
		}
	}
}
