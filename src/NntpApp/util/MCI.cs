using System;
using System.Runtime.InteropServices;
using System.Text;

namespace NntpApp.util {
	/// <summary>
	/// MCI stands for Media Control Interface and is provided by Microsoft for
	/// controlling multimedia devices and resources. This class wraps the raw
	/// MCI functions to provide a more convenient object-oriented class.
	/// </summary>
	public class MCI {
		/// <summary>
		/// Shared by all instances; the lock keeps two concurrent constructors from getting the
		/// same alias.
		/// </summary>
		private static int currentID = 0;
		private static object syncID = new object();

		public MCI() {
			alias = CreateAlias();
		}
		/// <summary>
		/// Gets the alias for this MCI instance.
		/// </summary>
		private string alias;
		public string Alias => alias;
		/// <summary>
		/// Opens an MCI device by preparing an MCI file (audio, video etc.) for playback.
		/// </summary>
		/// <param name="file"></param>
		public void Open(string file) {
			// The path is wrapped in quotes so names with spaces reach MCI as one argument.
			Send("open \"" + file + "\" type mpegvideo alias " + Alias);
		}
		/// <summary>
		/// Plays the current MCI device by starting playback of an opened file or resuming playback
		/// of a paused song.
		/// </summary>
		public void Play() {
			Send("play " + Alias);
		}
		/// <summary>
		/// Pauses
		/// </summary>
		public void Pause() {
			Send("pause " + Alias);
		}
		/// <summary>
		/// Releases the MCI resource by closing an MCI device.
		/// </summary>
		public void Close() {
			Send("close " + Alias);
		}
		/// <summary>
		/// Stops playback on the current MCI device.
		/// </summary>
		public void Stop() {
			Send("stop " + Alias);
		}
		/// <summary>
		/// Retrieves the current length of the MCI file being handled (useful for seeking);
		/// </summary>
		/// <returns>The length of the current MCI file as a TimeSpan</returns>
		public TimeSpan GetLength() {
			// A reply that does not parse as a number gives zero, so a failed query reads as an
			// empty length.
			return TimeSpan.FromMilliseconds(StringUtil.ToInt(Send("status " + Alias + " length"), 0));
		}
		/// <summary>
		/// Retrieves the current playback position (useful when updating a UI).
		/// </summary>
		/// <returns>The current playback position as a TimeSpan</returns>
		public TimeSpan GetPosition() {
			return TimeSpan.FromMilliseconds(StringUtil.ToInt(Send("status " + Alias + " position"), 0));
		}

		/// <summary>
		/// Retrieves the current mode. The possible return values are:
		/// 
		/// not ready
		/// paused
		/// playing
		/// stopped
		/// open
		/// recording
		/// seeking
		/// </summary>
		/// <returns></returns>
		public MCIMode GetMode() {
			var response = Send("status " + Alias + " mode");
			// An "open" reply has no case of its own and maps to Unknown, as does any other text.
			switch(response) {
				case "not ready"   :
					return MCIMode.NotReady;
				case "paused"      :
					return MCIMode.Paused;
				case "playing"     :
					return MCIMode.Playing;
				case "stopped"     :
					return MCIMode.Stopped;
				case "recording"   :
					return MCIMode.Recording;
				case "seeking"     :
					return MCIMode.Seeking;
			}

			return MCIMode.Unknown;
		}
		[DllImport("winmm.dll")]
		private static extern int mciSendString(string cmd,
											StringBuilder ret,
											int retLen,
											IntPtr hwnd);
		[DllImport("winmm.dll")]
		private static extern int mciGetErrorString(int errCode,
												StringBuilder errText,
												int errLen);

		private static string CreateAlias() {
			lock(syncID) {
				currentID++;
				// Aliases run "M1", "M2" and so on for the life of the process; they are not
				// reused after Close.
				return "M" + currentID;
			}
		}

		/// <summary>
		/// Any nonzero status throws MCIException with the text from mciGetErrorString; a reply
		/// longer than 255 characters is cut by the 256-character buffer.
		/// </summary>
		public static string Send(string cmd) {
			var ret = new StringBuilder(256);
			var statusCode = mciSendString(cmd, ret, ret.Capacity, IntPtr.Zero);

			if(statusCode != 0) {
				var error = new StringBuilder(256);
				mciGetErrorString(statusCode, error, error.Capacity);
				throw new MCIException(error.ToString(), statusCode);
			}

			return ret.ToString();
		}
	}
}
