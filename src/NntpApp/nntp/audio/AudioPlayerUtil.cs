using System;
using NntpApp.util.bass;

namespace NntpApp.nntp.audio
{
	/// <summary>
	/// Tells which files and posts the audio player can play: those whose file name ends in one of
	/// the extensions the audio library can open (BassController.SupportedExtensions).
	/// </summary>
	public static class AudioPlayerUtil
	{
		#region IsAudioFile

		public static bool IsAudioFile(string file)
		{
			return HasExtension(file, BassController.Instance.SupportedExtensions());
		}

		/// <summary>
		/// A post counts by the file name in its subject, e.g. "song.mp3" yEnc (1/5).
		/// </summary>
		public static bool IsAudioFile(Article article)
		{
			return article != null && IsAudioFile(article.Subject);
		}

		/// <summary>
		/// A thread counts when one of its known posts is audio, or else by its title.
		/// </summary>
		public static bool IsAudioFile(Garnefen garnefen)
		{
			if (garnefen == null)
				return false;
			if (garnefen.Articles != null)
			{
				foreach (Article article in garnefen.Articles)
				{
					if (IsAudioFile(article))
						return true;
				}
			}
			return IsAudioFile(garnefen.Title);
		}

		#endregion

		#region Extension

		/// <summary>
		/// True when ".ext" occurs in the text and is not followed by a letter, digit or dot, so both
		/// a path and a subject with a quoted file name match, but "a.mp3.par2" does not.
		/// </summary>
		internal static bool HasExtension(string text, string[] extensions)
		{
			if (text == null || extensions == null)
				return false;
			string lower = text.ToLowerInvariant();
			foreach (string ext in extensions)
			{
				string dotExt = "." + ext.ToLowerInvariant();
				int i = lower.IndexOf(dotExt);
				while (i != -1)
				{
					int end = i + dotExt.Length;
					if (end == lower.Length || (!Char.IsLetterOrDigit(lower[end]) && lower[end] != '.'))
						return true;
					i = lower.IndexOf(dotExt, i + 1);
				}
			}
			return false;
		}

		#endregion
	}
}
