using System.Collections.Generic;

namespace NntpApp
{
	/// <summary>
	/// The picture a newsgroup category is shown with. A category stores its icon as IconID, the
	/// icon's position in the list below (which is also the order of the icon chooser); an unknown
	/// ID gives the "other" icon.
	/// </summary>
	public abstract class CategoryIcon
	{
		#region variables
		private static readonly List<CategoryIcon> all = new List<CategoryIcon>();

		private readonly string icon;
		#endregion

		#region constructor
		protected CategoryIcon(string icon)
		{
			this.icon = icon;
		}
		#endregion

		#region methods
		/// <summary>
		/// The image file name of the icon.
		/// </summary>
		public string GetIcon()
		{
			return icon;
		}

		public static CategoryIcon GetById(int id)
		{
			lock (all)
			{
				if (all.Count == 0)
				{
					all.Add(new CategoryIconOther());
					all.Add(new CategoryIconGerman());
					all.Add(new CategoryIconEnglish());
					all.Add(new CategoryIconVideo());
					all.Add(new CategoryIconMusic());
					all.Add(new CategoryIconGames());
					all.Add(new CategoryIconSoftware());
					all.Add(new CategoryIconBooks());
					all.Add(new CategoryIconEroticImages());
					all.Add(new CategoryIconEroticVideos());
					all.Add(new CategoryIconFrench());
					all.Add(new CategoryIconItalian());
					all.Add(new CategoryIconSpanish());
					all.Add(new CategoryIconDutch());
				}
				return id >= 0 && id < all.Count ? all[id] : all[0];
			}
		}
		#endregion
	}

	public class CategoryIconOther : CategoryIcon { public CategoryIconOther() : base("category_other.png") { } }
	public class CategoryIconGerman : CategoryIcon { public CategoryIconGerman() : base("flag_de.png") { } }
	public class CategoryIconEnglish : CategoryIcon { public CategoryIconEnglish() : base("flag_en.png") { } }
	public class CategoryIconVideo : CategoryIcon { public CategoryIconVideo() : base("category_video.png") { } }
	public class CategoryIconMusic : CategoryIcon { public CategoryIconMusic() : base("category_music.png") { } }
	public class CategoryIconGames : CategoryIcon { public CategoryIconGames() : base("category_games.png") { } }
	public class CategoryIconSoftware : CategoryIcon { public CategoryIconSoftware() : base("category_software.png") { } }
	public class CategoryIconBooks : CategoryIcon { public CategoryIconBooks() : base("category_books.png") { } }
	public class CategoryIconEroticImages : CategoryIcon { public CategoryIconEroticImages() : base("category_erotic_images.png") { } }
	public class CategoryIconEroticVideos : CategoryIcon { public CategoryIconEroticVideos() : base("category_erotic_videos.png") { } }
	public class CategoryIconFrench : CategoryIcon { public CategoryIconFrench() : base("flag_fr.png") { } }
	public class CategoryIconItalian : CategoryIcon { public CategoryIconItalian() : base("flag_it.png") { } }
	public class CategoryIconSpanish : CategoryIcon { public CategoryIconSpanish() : base("flag_es.png") { } }
	public class CategoryIconDutch : CategoryIcon { public CategoryIconDutch() : base("flag_nl.png") { } }
}
