/*
 * Names the image files used by the web pages and maps XImage values to those files. Get first
 * treats a value as an index into the lookup table. A value outside the table is read as bit
 * flags, tested in a fixed order. The base-image flag falls back to the image index held in the
 * low eight bits. Several constants share a file name.
 */
using NntpApp.util;
using NntpApp.nntp;

namespace NntpApp.web
{
	public class WebImages
	{
		public const string Downloaded = "downloaded.png";

		public const string Incomplete = "incomplete3.png";

		public const string Refresh = "arrow_refresh_small.png";

		public const string Requested = "requested2.png";

		public const string Folder = "folder.png";

		public const string PauseSmall = "pause_small.png";

		public const string Pause = "pause.png";

		public const string Delete = "delete2.png";

		public const string Comments = "comments2.png";

		public const string PAR = "type_par.png";

		public const string NZB = "type_nzb.png";

		public const string Audio = "audio.gif";

		public const string Compressed = "compress.gif";

		public const string CompressedPar = "compress.gif";

		public const string Game = "type_game.png";

		public const string Image = "picture.gif";

		public const string Movie = "film.gif";

		public const string Newsgroup = "type_newsgroup.png";

		public const string Info = "comment.gif";

		public const string TypeText = "type_text.png";

		public const string TypeUnknown = "type_unknown.png";

		public const string TypeApplication = "type_app.png";

		public const string TypeBook = "type_book.png";

		public const string TypeMovieErotic = "type_movie_xxx.png";

		public const string RatingX = "rating_x.png";

		public const string Rating1 = "rating_1.png";

		public const string Rating2 = "rating_2.png";

		public const string Rating3 = "rating_3.png";

		public const string Rating4 = "rating_4.png";

		public const string Rating5 = "rating_5.png";

		public const string RatingComments = "rating_comments.png";

		public const string RatingGood = "rating_good.png";

		public const string RatingBad = "rating_bad.png";

		public const string RatingNeutral = "rating_neutral.png";

		public const string Search = "search2.png";

		public const string SearchSmall = "search_small.png";

		public const string ArrowLeftGreen = "arrow_left_green.png";

		public const string ArrowRightGreen = "arrow_right_green.png";

		public const string ArrowUpGreen = "arrow_up_green.png";

		public const string ArrowDownGreen = "arrow_down_green.png";

		public const string SelectAll = "check2.png";

		public const string SelectRange = "nav_down_green.gif";

		public const string Download = "disk_blue.png";

		public const string Scroll = "scroll.png";

		public const string ScrollAdd = "scroll_add.png";

		public const string ScrollRun = "scroll_run.png";

		public const string Wizard = "wizard.png";

		public const string CheckBoxOn = "checkbox_on.png";

		public const string NewsgroupBBooks = "nw_b_books.png";

		public const string NewsgroupBXXXImages = "nw_b_xxximages.png";

		public const string NewsgroupBXXXMovies = "nw_b_xxxmovies.png";

		public const string NewsgroupBGames = "nw_b_games.png";

		public const string NewsgroupBMusic = "nw_b_music.png";

		public const string NewsgroupBSoftware = "nw_b_software.png";

		public const string NewsgroupBMovies = "nw_b_movies.png";

		public const string NewsgroupBGerman = "nw_b_german.png";

		public const string NewsgroupBFrench = "nw_b_french.png";

		public const string NewsgroupBDutch = "nw_b_dutch.png";

		public const string NewsgroupBItalian = "nw_b_italian.png";

		public const string NewsgroupBSpanish = "nw_b_spanish.png";

		public const string NewsgroupTEconomy = "nw_t_economy2.png";

		public const string NewsgroupTComputer = "nw_t_computer2.png";

		public const string NewsgroupTCulture = "nw_t_culture.png";

		public const string NewsgroupTGerman = "nw_t_german.png";

		public const string NewsgroupTPolitics = "nw_t_politics.png";

		public const string NewsgroupTRecreation = "nw_t_recreation.png";

		public const string NewsgroupTScience = "nw_t_science2.png";

		public const string NewsgroupTSports = "nw_t_sports2.png";

		public const string FlagDE_Small = "flag_de_small.png";

		public const string FlagFR_Small = "flag_fr_small.png";

		public const string FlagNL_Small = "flag_nl_small.png";

		public const string FlagIT_Small = "flag_it_small.png";

		public const string FlagES_Small = "flag_es_small.png";

		public const string AdminDelete = "delete2.png";

		public const string FolderUp = "folder_up.png";

		public const string AudioPar = "audio.gif";

		/// <summary>
		/// The _S constants name the same files as their unsuffixed rating counterparts.
		/// </summary>
		public const string RatingX_S = "rating_x.png";

		public const string RatingComments_S = "rating_comments.png";

		public const string Rating1_S = "rating_1.png";

		public const string Rating2_S = "rating_2.png";

		public const string Rating3_S = "rating_3.png";

		public const string Rating4_S = "rating_4.png";

		public const string Rating5_S = "rating_5.png";

		public const string ArrowRightBlue = "arrow_right_blue.png";

		public const string ArrowRightRed = "arrow_right_red.png";

		/// <summary>
		/// The flag bits lie above the low byte, so they can be combined with a base image index
		/// stored in bits 0–7.
		/// </summary>
		private const int FlagIncomplete = 0x100;

		private const int FlagDownloaded = 0x200;

		private const int FlagRequested = 0x400;

		private const int FlagRefresh = 0x800;

		private const int FlagPartial = 0x1000;

		private const int FlagBaseImage = 0x2000;

		private const int BaseImageMask = 0xFF;

		/// <summary>
		/// Indexed by the numeric XImage value, with valid direct indices 0 to 47. Entry 0 is null,
		/// so a value of 0 gives no image.
		/// </summary>
		private static readonly string[] XImageLookup = new string[]
		{
			null, "checkbox_on.png", "folder.png", "type_text.png", "audio.gif", "film.gif", "picture.gif", "compress.gif", "type_game.png", "scroll.png",
			"type_app.png", "type_book.png", "type_movie_xxx.png", "flag_de_small.png", "flag_fr_small.png", "flag_nl_small.png", "flag_it_small.png", "flag_es_small.png", "delete2.png", "type_par.png",
			"comment.gif", "type_text.png", "type_unknown.png", "type_nzb.png", "folder_up.png", "audio.gif", "compress.gif", "type_newsgroup.png", "rating_x.png", "rating_comments.png",
			"rating_1.png", "rating_2.png", "rating_3.png", "rating_4.png", "rating_5.png", "rating_x.png", "rating_comments.png", "rating_1.png", "rating_2.png", "rating_3.png",
			"rating_4.png", "rating_5.png", "rating_bad.png", "rating_neutral.png", "rating_good.png", "arrow_right_blue.png", "arrow_right_red.png", "search2.png"
		};

		public static string Get(XImage image)
		{
			int num = (int)image;
			// Example: 7 is in range and returns "compress.gif" directly, without looking at
			// flags.
			if (num >= 0 && num < XImageLookup.Length)
			{
				return XImageLookup[num];
			}
			// The flags are tested in this order, so the first one set wins. For example, 0x300
			// has both the incomplete and downloaded bits and returns the incomplete image. The
			// partial flag also maps to the incomplete image.
			if ((num & FlagIncomplete) != 0)
			{
				return Incomplete;
			}
			if ((num & FlagDownloaded) != 0)
			{
				return Downloaded;
			}
			if ((num & FlagRequested) != 0)
			{
				return Requested;
			}
			if ((num & FlagRefresh) != 0)
			{
				return Refresh;
			}
			if ((num & FlagPartial) != 0)
			{
				return Incomplete;
			}
			// Example: 0x2005 has no earlier flag set, so masking gives 5, which returns
			// "film.gif". The value 0x2105 returns the incomplete image instead, because that flag
			// is checked first.
			if ((num & FlagBaseImage) != 0)
			{
				// The masked value has no flag bits, so the recursion ends after one step. A
				// masked value from 48 to 255 returns null.
				return Get((XImage)(num & BaseImageMask));
			}
			return null;
		}
	}
}
