using System;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp.chat
{
	/// <summary>
	/// Receives the file a chat user offers (a FileTransfer message): asks the chat service for
	/// the offered file and, when there is one, shows it in a <see cref="ChatReceiveFileForm"/>,
	/// where the user accepts it into a file of their choice or declines it. The transfer itself
	/// runs on the receiver's own thread.
	/// </summary>
	public class ChatFileReceiverGUI : ChatFileReceiver
	{
		#region variables
		private ChatReceiveFileForm form;
		#endregion

		#region receiver callbacks (worker thread)
		protected override void SetFileInfo(FileInfo info)
		{
			ThreadUtilWindows.RunInMainThreadWait(delegate
			{
				form = new ChatReceiveFileForm(this, info);
				form.Show();
			});
		}

		protected override void SetStatus(Status status)
		{
			ChatReceiveFileForm f = form;
			if (f == null)
				return;
			ThreadUtilWindows.RunInMainThreadNoWait(delegate
			{
				if (!f.IsDisposed)
				{
					f.ShowStatus(status);
				}
			});
		}
		#endregion
	}
}
