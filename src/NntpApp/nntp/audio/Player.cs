using System;
using System.Text.RegularExpressions;

namespace NntpApp.nntp.audio
{
	/// <summary>
	/// Which external player can play a file or a streamed post, by the file's extension. The
	/// stream flag asks whether the type plays while it arrives in order over HTTP; types that
	/// keep their index at the end (mp4, mov, ...) play only from a whole file.
	/// </summary>
	public static class Player
	{
		#region Extensions

		private static readonly string[] ExtensionsVLC = {
			"avi", "mpg", "mpeg", "mpe", "m1v", "m2v", "vob", "wmv", "asf", "mkv", "ogm", "ogv", "divx", "xvid", "flv", "ts", "m2ts",
			"mp4", "m4v", "mov", "3gp", "rm", "rmvb",
			"mp3", "mp2", "ogg", "wav", "flac", "wma", "aac", "ac3", "mka", "m4a" };
		private static readonly string[] ExtensionsNoStream = { "mp4", "m4v", "mov", "3gp", "rm", "rmvb", "m4a" };
		private static readonly string[] ExtensionsMediaPlayer = { "avi", "mpg", "mpeg", "mpe", "wmv", "asf", "mp3", "wav", "wma", "mid" };
		private static readonly string[] ExtensionsMediaPlayerStream = { "mpg", "mpeg", "wmv", "asf", "mp3", "wma" };

		#endregion

		#region Supported

		public static bool SupportedByVLCPlayer(string file, bool stream)
		{
			if (!AudioPlayerUtil.HasExtension(file, ExtensionsVLC))
				return false;
			return !stream || !AudioPlayerUtil.HasExtension(file, ExtensionsNoStream);
		}

		public static bool SupportedByMediaPlayer(string file, bool stream)
		{
			return AudioPlayerUtil.HasExtension(file, stream ? ExtensionsMediaPlayerStream : ExtensionsMediaPlayer);
		}

		/// <summary>
		/// A video or audio file that the system's own handler may open.
		/// </summary>
		public static bool SupportedByOther(string file)
		{
			return AudioPlayerUtil.HasExtension(file, ExtensionsVLC);
		}

		public static bool CanPlayFile(string file)
		{
			return SupportedByVLCPlayer(file, false) || SupportedByMediaPlayer(file, false) || SupportedByOther(file);
		}

		#endregion

		#region Articles

		public static bool CanStreamArticle(Article article)
		{
			return CanStreamArticle(article, null);
		}

		/// <summary>
		/// fileName is the post's file name where known; otherwise it is looked for in the subject.
		/// </summary>
		public static bool CanStreamArticle(Article article, string fileName)
		{
			if (article == null)
				return false;
			string name = fileName ?? FindTypeForArticle(article);
			return name != null && (SupportedByVLCPlayer(name, true) || SupportedByMediaPlayer(name, true));
		}

		/// <summary>
		/// The first word of the subject that is a file name of a playable type, e.g. "movie.avi"
		/// in: [1/5] "movie.avi" yEnc (1/40); null when there is none.
		/// </summary>
		public static string FindTypeForArticle(Article article)
		{
			if (article == null || article.Subject == null)
				return null;
			foreach (Match m in Regex.Matches(article.Subject, "[^\"\\s/\\\\]+\\.[A-Za-z0-9]+"))
			{
				string word = m.Value.Trim('(', ')', '[', ']', '<', '>', '\'');
				if (SupportedByOther(word))
					return word;
			}
			return null;
		}

		#endregion
	}
}
