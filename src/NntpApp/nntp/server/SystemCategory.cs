using System.Collections.Generic;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// A category given by the provider (one per preset category) rather than made by the user; its
	/// groups are those of the index in that preset category.
	/// </summary>
	public class SystemCategory : NewsgroupList.Category
	{
		/// <summary>Internal IDs start here, above the IDs of user categories.</summary>
		private const int InternalIDBase = 1000;

		public static readonly SystemCategory BinaryEroticImage = new SystemCategory(PresetGroupCategory.BinaryEroticImage);
		public static readonly SystemCategory BinaryEroticVideo = new SystemCategory(PresetGroupCategory.BinaryEroticVideo);

		private static readonly List<SystemCategory> all = createAll();

		public readonly PresetGroupCategory PresetCategory;

		private SystemCategory(PresetGroupCategory preset)
		{
			PresetCategory = preset;
			ID = InternalIDBase + preset.ID;
			Name = preset.Name;
		}

		private static List<SystemCategory> createAll()
		{
			List<SystemCategory> l = new List<SystemCategory>();
			foreach (PresetGroupCategory p in PresetGroupCategory.AllBinary)
			{
				if (p == PresetGroupCategory.BinaryEroticImage) l.Add(BinaryEroticImage);
				else if (p == PresetGroupCategory.BinaryEroticVideo) l.Add(BinaryEroticVideo);
				else l.Add(new SystemCategory(p));
			}
			return l;
		}

		public string ShortName
		{
			get { return PresetCategory.Name; }
		}

		public bool IsErotic
		{
			get { return PresetCategory.IsErotic; }
		}

		public override string ToString()
		{
			return ShortName;
		}

		public static List<SystemCategory> GetAll()
		{
			return new List<SystemCategory>(all);
		}

		public static SystemCategory GetByInternalID(int id)
		{
			foreach (SystemCategory c in all)
				if (c.ID == id) return c;
			return null;
		}
	}
}
