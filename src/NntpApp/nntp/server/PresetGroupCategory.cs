/*
 * Defines a closed set of thirteen binary newsgroup categories as static instances, each pairing a
 * numeric ID, a resource key for its display name and an icon. Callers map IDs to instances with
 * GetByID, test kinds with IsErotic and IsDifferentLanguageCategory, and build upload filter lists
 * from the content kinds. The ID lookup and the upload list walk AllBinary, so a new category must
 * be added there as well.
 */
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
		/// <summary>
		/// GetByID finds categories by these numbers, so each ID must stay unique; the key selects
		/// the display name in the resource section.
		/// </summary>
		public static readonly PresetGroupCategory BinaryGerman = new PresetGroupCategory(10, "german", XImage.BinGerman);
		public static readonly PresetGroupCategory BinaryEroticVideo = new PresetGroupCategory(11, "erotic_video", XImage.BinEroticVideos);
		public static readonly PresetGroupCategory BinaryEroticImage = new PresetGroupCategory(12, "erotic_image", XImage.BinEroticImages);
		public static readonly PresetGroupCategory BinaryMusic = new PresetGroupCategory(14, "music", XImage.BinMusic);
		public static readonly PresetGroupCategory BinaryVideo = new PresetGroupCategory(15, "video", XImage.BinVideo);
		public static readonly PresetGroupCategory BinarySoftware = new PresetGroupCategory(16, "software", XImage.BinSoftware);
		public static readonly PresetGroupCategory BinaryGames = new PresetGroupCategory(17, "games", XImage.BinGames);
		public static readonly PresetGroupCategory BinaryBooks = new PresetGroupCategory(18, "books", XImage.BinBooks);
		public static readonly PresetGroupCategory BinaryFrench = new PresetGroupCategory(20, "french", XImage.BinFrench);
		public static readonly PresetGroupCategory BinaryDutch = new PresetGroupCategory(21, "dutch", XImage.BinDutch);
		public static readonly PresetGroupCategory BinaryItalian = new PresetGroupCategory(22, "italian", XImage.BinItalian);
		public static readonly PresetGroupCategory BinarySpanish = new PresetGroupCategory(23, "spanish", XImage.BinSpanish);
		public static readonly PresetGroupCategory BinaryEnglish = new PresetGroupCategory(24, "english", XImage.BinEnglish);

		/// <summary>Every binary category, content kinds first, then languages.</summary>
		public static readonly PresetGroupCategory[] AllBinary = {
			BinaryVideo, BinaryMusic, BinarySoftware, BinaryGames, BinaryBooks, BinaryEroticVideo, BinaryEroticImage,
			BinaryEnglish, BinaryGerman, BinaryFrench, BinaryDutch, BinaryItalian, BinarySpanish
		};

		public readonly int ID;
		private readonly string key;
		public readonly XImage Icon;

		/// <summary>
		/// The constructor is private, so the static instances are the only categories and ==
		/// comparisons between them are reliable.
		/// </summary>
		private PresetGroupCategory(int id, string key, XImage icon)
		{
			ID = id;
			this.key = key;
			Icon = icon;
		}

		public string Name
		{
			// The name is looked up in the resource section on every access rather than stored.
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

		/// <summary>
		/// This is a linear search over AllBinary. An ID no category uses, such as 13 or 19, gives
		/// null, which callers must handle.
		/// </summary>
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
			// English is not in this list, so it does not count as another language here.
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
				// Skipping English and the five other languages leaves the seven content kinds in
				// AllBinary order: video, music, software, games, books, erotic video and erotic
				// image.
				if (c == BinaryEnglish || IsDifferentLanguageCategory(c)) continue;
				// Each filter takes the category's name as it reads at the time of this call.
				l.Add(new NewsgroupFilterCategory(c, c.Name));
			}
			return l.ToArray();
		}
	}
}
