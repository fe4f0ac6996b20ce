using System;
using NntpApp.util;
using NntpApp.nntp.server;

namespace NntpApp.nntp
{
	/// <summary>
	/// Picks newsgroups of a kind: by the provider's preset categories a group of the index lists,
	/// else by the words of its name (alt.binaries.movies.*, *.mp3, ...).
	/// </summary>
	public abstract class NewsgroupFilter
	{
		public static readonly NewsgroupFilter AllBinaries = new NewsgroupFilterAllBinary();
		public static readonly NewsgroupFilter Text = new NewsgroupFilterText();
		public static readonly NewsgroupFilter Movies = new NewsgroupFilterCategory(PresetGroupCategory.BinaryVideo, null, "movies", "video", "dvd", "divx", "hdtv", "x264", "tv");
		public static readonly NewsgroupFilter Pictures = new NewsgroupFilterCategory(PresetGroupCategory.BinaryEroticImage, null, "pictures", "pics", "images", "photos", "erotica");
		public static readonly NewsgroupFilter Music = new NewsgroupFilterCategory(PresetGroupCategory.BinaryMusic, null, "mp3", "music", "sounds", "audio", "flac");
		public static readonly NewsgroupFilter Games = new NewsgroupFilterCategory(PresetGroupCategory.BinaryGames, null, "games", "console");
		public static readonly NewsgroupFilter Applications = new NewsgroupFilterCategory(PresetGroupCategory.BinarySoftware, null, "apps", "applications", "software", "warez");

		/// <summary>
		/// Whether the group is of this kind; isNew tells that the group is new to the caller's list.
		/// </summary>
		public abstract bool Filter(Newsgroup group, bool isNew);

		public abstract XImage GetIcon();

		/// <summary>
		/// Whether a binary group: by the index's categories, else by the name.
		/// </summary>
		internal static bool IsBinary(Newsgroup group)
		{
			if (group == null || StringUtil.IsEmpty(group.Name)) return false;
			if (group.CategoryIDs != null && group.CategoryIDs.Length > 0) return true;
			string n = group.Name.ToLower();
			return n.Contains(".binaries") || n.StartsWith("binaries.") || n.Contains(".binaer") || n.Contains(".bin.");
		}

		/// <summary>
		/// Whether one of the dot-separated parts of the name starts with one of the words.
		/// </summary>
		internal static bool NameHasWord(string groupName, string[] words)
		{
			if (groupName == null) return false;
			foreach (string part in groupName.ToLower().Split('.'))
			{
				foreach (string w in words)
					if (part.StartsWith(w)) return true;
			}
			return false;
		}
	}
}
