/*
 * Platform-specific operations behind one interface: revealing and opening files or URLs, free
 * disk space, busy state, window flashing, recycle-bin deletion, sounds, and file-type and
 * file-info lookups.
 */
using System.Windows.Forms;

namespace NntpApp.util
{
	public interface IWinUtilImplementation
	{
		/// <summary>
		/// Window handles are passed as int.
		/// </summary>
		void RevealFile(int WindowHandler, string path);
		void OpenUrl(int WindowHandle, string Url, string Action, string Parameters);
		void OpenFile(int WindowHandle, string Path, string Action);

        long GetFreeDiskSpace(string Directory);

		void SetBusy(Control Control, bool Busy);

		void FlashWindow(Control Form, bool Invert);

		bool DeleteFileUsingRecycleBin(string filePath);

		void PlaySystemSound(string Alias);
		void PlaySoundByFile(string file);

		bool IsFileTypeRegistered(string extension);

		FileInformation GetFileInfo(string path);
	}
}
