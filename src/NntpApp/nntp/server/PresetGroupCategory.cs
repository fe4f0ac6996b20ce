using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// The provider's fixed categories of binary newsgroups; a newsgroup of the index lists the IDs
	/// of those it belongs to (Newsgroup.CategoryIDs).
	/// </summary>
	public class PresetGroupCategory
	{
		public static readonly PresetGroupCategory BinaryGerman = new PresetGroupCategory(10, "german", "nw_b_german.png");
		public static readonly PresetGroupCategory BinaryEroticVideo = new PresetGroupCategory(11, "erotic_video", "nw_b_xxxmovies.png");
		public static readonly PresetGroupCategory BinaryEroticImage = new PresetGroupCategory(12, "erotic_image", "nw_b_xxximages.png");
		public static readonly PresetGroupCategory BinaryMusic = new PresetGroupCategory(14, "music", "nw_b_music.png");
		public static readonly PresetGroupCategory BinaryVideo = new PresetGroupCategory(15, "video", "nw_b_movies.png");
		public static readonly PresetGroupCategory BinarySoftware = new PresetGroupCategory(16, "software", "nw_b_software.png");
		public static readonly PresetGroupCategory BinaryGames = new PresetGroupCategory(17, "games", "nw_b_games.png");
		public static readonly PresetGroupCategory BinaryBooks = new PresetGroupCategory(18, "books", "nw_b_books.png");
		public static readonly PresetGroupCategory BinaryFrench = new PresetGroupCategory(20, "french", "nw_b_french.png");
		public static readonly PresetGroupCategory BinaryDutch = new PresetGroupCategory(21, "dutch", "nw_b_dutch.png");
		public static readonly PresetGroupCategory BinaryItalian = new PresetGroupCategory(22, "italian", "nw_b_italian.png");
		public static readonly PresetGroupCategory BinarySpanish = new PresetGroupCategory(23, "spanish", "nw_b_spanish.png");
		public static readonly PresetGroupCategory BinaryEnglish = new PresetGroupCategory(24, "english", "nw_b_english.png");

		/// <summary>Every binary category, content kinds first, then languages.</summary>
		public static readonly PresetGroupCategory[] AllBinary = {
			BinaryVideo, BinaryMusic, BinarySoftware, BinaryGames, BinaryBooks, BinaryEroticVideo, BinaryEroticImage,
			BinaryEnglish, BinaryGerman, BinaryFrench, BinaryDutch, BinaryItalian, BinarySpanish
		};

		public readonly int ID;
		private readonly string key;
		public readonly string Icon;

		private PresetGroupCategory(int id, string key, string icon)
		{
			ID = id;
			this.key = key;
			Icon = icon;
		}

		public string Name
		{
			get { return XResource.Section("Preset Categories")[key]; }
		}

		public bool IsErotic
		{
			get { return this == BinaryEroticImage || this == BinaryEroticVideo; }
		}

		public override string ToString()
		{
			return Name;
		}

		public static PresetGroupCategory GetByID(int id)
		{
			foreach (PresetGroupCategory c in AllBinary)
				if (c.ID == id) return c;
			return null;
		}

		/// <summary>
		/// A category of groups in another language than English (German, French, ...).
		/// </summary>
		public static bool IsDifferentLanguageCategory(PresetGroupCategory c)
		{
			return c == BinaryGerman || c == BinaryFrench || c == BinaryDutch || c == BinaryItalian || c == BinarySpanish;
		}

		/// <summary>
		/// The categories an upload can be filed under: the content kinds.
		/// </summary>
		public static NewsgroupFilter[] GetCategoryFilterListUpload()
		{
			List<NewsgroupFilter> l = new List<NewsgroupFilter>();
			foreach (PresetGroupCategory c in AllBinary)
			{
				if (c == BinaryEnglish || IsDifferentLanguageCategory(c)) continue;
				l.Add(new NewsgroupFilterCategory(c, c.Name));
			}
			return l.ToArray();
		}
	}
}
