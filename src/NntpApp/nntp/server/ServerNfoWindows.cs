using System;
using System.IO;
using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// Opens an NFO file in the NFO viewer window.
	/// </summary>
	public static class ServerNfoWindows
	{
		/// <summary>
		/// May be called from any thread; the window is made on the main thread. A file that cannot
		/// be read is reported through AppEvents.Error.
		/// </summary>
		public static void OpenNfoFile(string path)
		{
			string text;
			try
			{
				text = ServerNfo.PreprocessNfoFile(File.ReadAllBytes(path));
			}
			catch (Exception ex)
			{
				AppEvents.Error(ex);
				return;
			}
			ThreadUtilWindows.RunInMainThreadWait(delegate
			{
				NfoViewer viewer = new NfoViewer(Path.GetFileName(path), text);
				viewer.Show();
			});
		}
	}
}
