using System;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// A content category of the service's search and download folders (movies, games, ...),
	/// known by its code; its name is the localized text of the code.
	/// </summary>
	public class ServerCategory
	{
		#region Fields
		private static readonly XResource resources = new XResource("ServerCategory");

		// The search form stores a search over all (the empty code) on a watch as "other".
		public static readonly ServerCategory ALL = new ServerCategory("");
		public static readonly ServerCategory MOVIE = new ServerCategory("MOVIE");
		public static readonly ServerCategory MUSIC = new ServerCategory("MUSIC");
		public static readonly ServerCategory GAME = new ServerCategory("GAME");
		public static readonly ServerCategory APP = new ServerCategory("APP");
		public static readonly ServerCategory BOOK = new ServerCategory("BOOK");
		public static readonly ServerCategory EROTIC = new ServerCategory("EROTIC");
		public static readonly ServerCategory OTHER = new ServerCategory("other");

		/// <summary>
		/// The categories content belongs to.
		/// </summary>
		public static readonly List<ServerCategory> List = new List<ServerCategory>(new ServerCategory[] { MOVIE, MUSIC, GAME, APP, BOOK, EROTIC, OTHER });

		/// <summary>
		/// What a search can be limited to: all, then each category.
		/// </summary>
		public static readonly List<ServerCategory> ListSearch = new List<ServerCategory>(new ServerCategory[] { ALL, MOVIE, MUSIC, GAME, APP, BOOK, EROTIC });

		public readonly string Code;
		#endregion

		private ServerCategory(string code)
		{
			Code = code;
		}

		public string Name {
			get { return resources.Get(Code == "" ? "ALL" : Code, Code); }
		}

		/// <summary>
		/// The category of the code; ALL for an unknown one.
		/// </summary>
		public static ServerCategory GetByCode(string code)
		{
			foreach (ServerCategory c in ListSearch) {
				if (c.Code == code) {
					return c;
				}
			}
			return ALL;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
