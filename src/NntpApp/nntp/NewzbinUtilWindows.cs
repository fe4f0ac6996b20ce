/*
 * Imports an NZB file on a new background thread, holding the busy indicator while it loads and
 * imports. Any failure is shown in a message box on the UI thread.
 */
using System;
using System.Threading;

using NntpApp.nntp.newzbin;
using NntpApp.util;

namespace NntpApp.nntp
{
	public static class NewzbinUtilWindows
	{
		private static XResource resources = new XResource("NZB File");

		public static void ImportNewzbinFile(string path)
		{
			ThreadUtil.StartThread("ImportNZB",new ThreadStart(() => {
				try {
					WinUtil.SetBusy(true);
					try {
						NewzbinFile file = new NewzbinFile();
						file.Load(path);
						NewzbinUtil.ImportNewzbinFiles(file,path);
					}
					finally {
						WinUtil.SetBusy(false);
					}
				}
				catch (Exception bug) {
					ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(() => {
						System.Windows.Forms.MessageBox.Show(WinUtil.MainWindow.GetForm(),resources.GetString("err_import")+"\n"+bug.Message);
					}));
				}
			}));
		}
	}
}
