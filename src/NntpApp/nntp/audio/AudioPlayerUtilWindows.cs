/*
 * Adds a fixed play-control icon column to tables of articles, file paths or Garnefen items, and
 * sends icon clicks to the shared AudioPlayer. Each icon reflects the player's state for that
 * item: active play, active pause or plain play, with no icon for items not recognised as audio.
 * Clicks pass through a 500 ms debounce kept in two static fields. A repeat click on the same
 * audio inside that window is dropped rather than toggling play and pause again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NntpApp.controls;
using NntpApp.util;

namespace NntpApp.nntp.audio
{
	public static class AudioPlayerUtilWindows
	{
		/// <summary>
		/// Time of the last accepted or suppressed click; MinValue means no click has happened yet.
		/// </summary>
		static DateTime lastEvent = DateTime.MinValue;
		/// <summary>
		/// Audio of the last accepted click, compared against new clicks through Contains.
		/// </summary>
		static AudioPlayerObject lastAudio = null;


		//#################################################################
		// Table Controls (add icon, play/pause on click)

		public static void AddColumn(Table<NntpApp.nntp.Article> table)
		{
			var column = AddColumn<NntpApp.nntp.Article>(table, true);
			var image = 
				column.AddImage(
					article => {
                        return (Image)GetIconArticle(article);
                    }, 16);
			image.Clicked =
				delegate(Article article, int index, string col) {
					// Article and Garnefen clicks also require a configured account; file clicks
					// do not.
					if (article != null && AppCommandsWindows.Instance.CheckAccountConfigured() && AudioPlayerUtil.IsAudioFile(article))
					{
						// The clicked article is wrapped together with a copy of every row in the
						// table.
						OnIconClick(AudioPlayerObject.FromArticle(article, new List<Article>(table.Items)));
					}
				};
			// Double clicks on the icon are given an empty handler and do nothing.
			image.DoubleClicked = delegate(Article article, int index, string col) {
				};
		}

		public static void AddColumnFile(Table<string> table)
		{
			var column = AddColumn<string>(table, false);
			var image =
				column.AddImage(
					file => {
                        return (Image)GetIconFile(file);
                    }, 16);
			image.Clicked =
				delegate(string file, int index, string col) {
					if (file != null && AudioPlayerUtil.IsAudioFile(file))
					{
						OnIconClick(AudioPlayerObject.FromFile(file, new List<String>(table.Items)));
					}
				};
			image.DoubleClicked = delegate(String file, int index, string col) {
				};
		}

		public static void AddColumnGarnefen(Table<Garnefen> table)
		{
			var column = AddColumn<NntpApp.nntp.Garnefen>(table, true);
			var image =
				column.AddImage(
					garnefen => {
                        return (Image)GetIconGarnefen(garnefen);
                    }, 16);
			image.Clicked =
				delegate(Garnefen garnefen, int index, string col) {
					if (garnefen != null && AppCommandsWindows.Instance.CheckAccountConfigured() && AudioPlayerUtil.IsAudioFile(garnefen))
					{
						OnIconClick(AudioPlayerObject.FromGarnefen(garnefen));
					}
				};
			image.DoubleClicked =
				delegate(Garnefen garnefen, int index, string col) {
				};
		}


		private static Table<T>.Column AddColumn<T>(Table<T> table, bool canSort)
		{
			// The column is 20 wide with an empty header, holding 16-pixel images.
			Table<T>.Column column = table.AddColumn(
				Commands.COL_AUDIO_CONTROL, 
				"", 
				20);
			column.CanResize = false;
			column.CanMove = false;
			column.CanSort= canSort;
			return column;
		}

		private static void OnIconClick(AudioPlayerObject audio)
		{
			if (audio != null)
			{
				// A suppressed click is dropped without toggling the player.
				if (ContainsLastAudioEvent(audio))
				{
					return;
				}

				AudioPlayer.Instance.PlayOrPause(audio);
			}
		}


		/// <summary>
		/// Checks if event saying the audio player was adde very recently. Returns true if last event
		/// is newer than 500ms
		/// 
		/// Use this in conjunction with AudioPlayer.Instance.PlayOrPause
		/// </summary>
		/// <param name="audio"></param>
		/// <returns></returns>
		private static bool ContainsLastAudioEvent(AudioPlayerObject audio)
		{
			// Suppression requires a previous audio, the new audio containing it and a recorded
			// time; otherwise the click is accepted below.
			if (audio != null && lastAudio != null && audio.Contains(lastAudio) && lastEvent != DateTime.MinValue)
			{
				// ignore any event after it was fired quite recently and has the same audio as last event
				if ((DateTime.Now - lastEvent).TotalSeconds < 0.5)
				{
					// Refreshing the timestamp extends the window: clicks 0.3 s apart keep being
					// suppressed as long as each one comes within 0.5 s of the previous. lastAudio
					// stays unchanged.
					lastEvent = DateTime.Now;
					return true;
				}
			}
			// The accepted click becomes the new reference for later comparisons.
			lastAudio = audio;
			lastEvent = DateTime.Now;
			return false;
		}


		//#################################################################
		// Icon retrieval

		public static ImageObject GetIconArticle(Article article)
		{
			if (AudioPlayerUtil.IsAudioFile(article))
			{
				// Icon lookups build the audio object from the single article, without the table's
				// item list.
				return GetIcon(AudioPlayerObject.FromArticle(article));
			}
			return null;
		}

		public static ImageObject GetIconFile(String file)
		{
			if (AudioPlayerUtil.IsAudioFile(file))
			{
				return GetIcon(AudioPlayerObject.FromFile(file));
			}
			return null;
		}

		public static ImageObject GetIconGarnefen(Garnefen garnefen)
		{
			if (AudioPlayerUtil.IsAudioFile(garnefen))
			{
				return GetIcon(AudioPlayerObject.FromGarnefen(garnefen));
			}
			return null;
		}


        private static ImageObject GetIcon(AudioPlayerObject audio)
        {
            if (audio != null)
            {
                // Playing is checked before paused, so the play-active icon wins if both are
                // reported.
                if (AudioPlayer.Instance != null && AudioPlayer.Instance.IsPlaying(audio, false))
                {
                    return Images.ControlPlayActive;
                }
                if (AudioPlayer.Instance != null && AudioPlayer.Instance.IsPaused(audio, false))
                {
                    return Images.ControlPauseActive;
                }
                // The item is audio but neither playing nor paused, so the plain play icon is
                // shown.
                return Images.ControlPlay;
            }

            return null;
        }
    }
}
