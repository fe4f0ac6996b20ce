using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using NntpApp.nntp;

namespace NntpApp.util
{
	//------------------------------------------------------------
	public class WindowsWinUtilImplementation : IWinUtilImplementation
	{
		//------------------------------------------------------------

		[DllImport("Shell32.dll")]
		public static extern Int32 ShellExecute(
			Int32 hwnd,
			String lpOperation,
			String lpFile,
			String lpParameters,
			String lpDirectory,
			Int32 nShowCmd);


		// General reuseable helper methods and structs //

		// check drive free space 
		[DllImport("kernel32.dll",
			EntryPoint = "GetDiskFreeSpaceEx",
			PreserveSig = true,
			CharSet = CharSet.Auto,
			BestFitMapping = true,
			ThrowOnUnmappableChar = false)]
		public static extern bool GetDiskFreeSpaceEx
		(
			[MarshalAs(UnmanagedType.LPTStr)] String lpDirectoryName,
			ref long lpFreeBytesAvailable,
			ref long lpTotalNumberOfBytes,
			ref long lpTotalNumberOfFreeBytes
		);

		public void OpenUrl(int WindowHandle, string Url, string Action, string Parameters)
		{
			ThreadUtilWindows.RunInMainThreadNoWait(
				delegate()
				{
					// Show command 1 shows the window normally; the call is queued on the main
					// thread and this method returns at once.
					ShellExecute(WindowHandle, Action, Url, Parameters, null, 1);
				});
		}


		public void OpenFile(int WindowHandle, string Path, string Action)
		{
			OpenUrl(WindowHandle, Path, Action, string.Empty);
		}


		/// <summary>
		/// Get available disk space of the volume the specified directory is on.
		/// Only works on the PC itself, not network drives. 
		/// </summary>
		/// <param name="Directory">The directory to check the volume of.</param>
		/// <returns>Available size in bytes, or -1 if the size could not be determined.</returns>
		public long GetFreeDiskSpace(string Directory)
		{
			try
			{
				// get the volume name
				Directory = new DirectoryInfo(Directory).FullName;
				// Needs at least a drive root such as "C:\" to take the first three characters
				// from.
				if (Directory.Length < 3)
				{
					return -1;
				}
				// Only the root of a drive letter path is queried, so a UNC path like
				// \\server\share yields "\\S" rather than a volume root.
				Directory = Directory.Substring(0, 3).ToUpper();

				long Available = 0;
				long freeBytesAvailable = 0;
				long totalNumOfBytes = 0;
				// The first out value is the free space available to the calling user; the return
				// value of the call is not checked, so a failed call returns 0.
				GetDiskFreeSpaceEx(Directory, ref Available, ref freeBytesAvailable, ref totalNumOfBytes);
				return Available;
			}
			catch (Exception exp)
			{
				return -1;
			}

		}

		/// <summary>
		/// Set the specified form to busy or normal cursor.
		/// </summary>
		/// <param name="Control">The form to change the cursor for.</param>
		/// <param name="Busy">True to show the busy cursor, false to show normal cursor.</param>
		public void SetBusy(Control Control, bool Busy)
		{
			try
			{
				ThreadUtilWindows.RunInMainThreadWait(Control,
					delegate()
					{
						Control.Cursor = Busy ? Cursors.AppStarting : Cursors.Default;
					});
			}
			catch (Exception exp)
			{
				AppLog.Log(exp);
			}
		}

		// Makes a form flash in the taskbar
		[DllImport("user32.dll")]
		private static extern bool FlashWindow(IntPtr hwnd, bool bInvert);

		public void FlashWindow(Control Form, bool Invert)
		{
			FlashWindow(Form.Handle, Invert);
		}


		public bool DeleteFileUsingRecycleBin(string filePath)
		{
			try
			{
				InteropSHFileOperation fileop = new InteropSHFileOperation();
				fileop.wFunc = InteropSHFileOperation.FO_Func.FO_DELETE;
				// FOF_ALLOWUNDO sends the file to the recycle bin instead of deleting it
				// permanently; the other flags suppress every prompt and progress display.
				fileop.fFlags.FOF_ALLOWUNDO = true;
				fileop.fFlags.FOF_SILENT = true;
				fileop.fFlags.FOF_NOCONFIRMATION = true;
				fileop.fFlags.FOF_NOCONFIRMMKDIR = true;
				fileop.pFrom = filePath;

				return fileop.Execute();
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
				return false;
			}
		}



		// Imports the PlaySound() API call. 
		[DllImport("winmm.dll")]
		private static extern int PlaySoundA(string pszSound,
			int hMod, // handle to a DLL module
			int fdwSound); // playback flags


		const int SND_ALIAS = 0x00010000; // name is a WIN32 association 
		const int SND_FILENAME = 0x00020000;			      // name is a file name 
		const int SND_ASYNC = 0x0001; // play asynchronously 


		/// <summary>
		/// Plays a sound based on a Windows association - Note: You can add new
		/// Windows sound Associations through the Control Panel's Sound
		/// applet or using the Registry
		/// </summary>
		public void PlaySystemSound(string Alias)
		{
			try
			{
				// Asynchronous, so the call returns before the sound finishes.
				PlaySoundA(Alias, 0, SND_ASYNC | SND_ALIAS);
			}
			catch (Exception exp)
			{
			}
		}


		public void PlaySoundByFile(string file)
		{
			try
			{
				// No SND_ASYNC, so this call blocks until the file has finished playing.
				PlaySoundA(file, 0, SND_FILENAME);
			}
			catch (Exception exp)
			{
				AppLog.Log(exp);
			}
		}


		public bool IsFileTypeRegistered(string extension)
		{
			if (StringUtil.IsEmpty(extension))
			{
				return false;
			}

			if (!extension.StartsWith("."))
			{
				extension = "." + extension;
			}

			// Lower-cased so "TXT", "txt" and ".txt" all look up the same key.
			extension = extension.ToLower();

			try
			{
				// Only the existence of the extension key counts as registered; its contents are
				// not read.
				RegistryKey reg = Registry.ClassesRoot.OpenSubKey(extension);

				if (reg == null)
				{
					return false;
				}

				try
				{
					return true;
				}
				finally
				{
					reg.Close();
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void RevealFile(int WindowHandler, string path)
		{
			// Explorer's /select switch opens the folder with the file selected; the path is
			// quoted for spaces.
			OpenUrl(WindowHandler, @"explorer", "", @"/select,""" + path + @"""");
		}

		// The file information that 007's interface asks for; nothing in the program reads it.
		public FileInformation GetFileInfo(string path) { return new FileInformation(); }
	}
}
