using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.chat;
using NntpApp.nntp.server;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 10, chat: signed in with a nickname, the user opens the chat tab by its link, sees a
	/// message sent by the chat's send command come back from the service, gets another user's
	/// private message in its own window and accepts the file he sends. The tab's own input stays
	/// closed to the unpaid account (the stand-in's accounts are all unpaid).
	/// </summary>
	public class ChatTests
	{
		[Fact]
		public void ChatTabShowsMessagesAndOpensPrivateChat()
		{
			Exception error = null;
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				try {
					string me = "bob" + Guid.NewGuid().ToString("N").Substring(0, 8);
					ChatUtil.SetNickname(me);
					JobsWindow.Open(delegate { ZalradorLinkUtil.OpenLink(main, "zalrador:?v=chat", false); });
					Assert.True(main.IsChatTabSelected());
					ChatMessageControl view = Find<ChatMessageControl>(main);
					Assert.True(WaitFor(() => ChatServerConnection.Instance.IsConnected
						&& Array.Exists(ChatServerConnection.Instance.GetUserList(), u => u.Nickname == me)));

					Assert.False(ServerPermission.ChatWriteAllowed);
					string text = "hello " + Guid.NewGuid().ToString("N");
					Assert.True(ChatUtilWindows.SendMessage(text));
					Assert.True(WaitFor(() => Shown(view).Exists(m => m.Message == text && m.User == me)));

					// another user (the stand-in's admin account) writes privately and sends a file
					string other = "alice" + Guid.NewGuid().ToString("N").Substring(0, 8);
					string file = Path.GetTempFileName();
					File.WriteAllText(file, "file for " + me);
					AppConfig.Instance.SetLogin("admin", "adminpw");
					ChatUtil.SetNickname(other);
					try {
						using (RpcClient rpc = RpcClient.Chat()) {
							Assert.True(rpc.ChatSendPrivateMessage("psst", me));
						}
						new Thread(new ChatFileSender(file, me).Run) { IsBackground = true }.Start();
						Thread.Sleep(500);
					} finally {
						AppConfig.Instance.SetLogin("tester", "secret");
						ChatUtil.SetNickname(me);
					}
					Assert.True(WaitFor(() => FindForm<ChatPrivateMessageForm>() != null));
					Assert.Equal(other, FindForm<ChatPrivateMessageForm>().User);

					// the offered file shows in a receive window; accepted, it is saved
					Assert.True(WaitFor(() => FindForm<ChatReceiveFileForm>() != null));
					ChatFileReceiver receiver = (ChatFileReceiver)typeof(ChatReceiveFileForm).GetField("receiver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(FindForm<ChatReceiveFileForm>());
					string saved = file + ".received";
					receiver.SetAccept(saved);
					Assert.True(WaitFor(() => File.Exists(saved) && new FileInfo(saved).Length == new FileInfo(file).Length));
					Assert.Equal("file for " + me, File.ReadAllText(saved));
				} catch (Exception e) {
					error = e;
				}
			});
			if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
		}

		private static List<ChatMessage> Shown(ChatMessageControl view)
		{
			return (List<ChatMessage>)typeof(ChatMessageControl).GetField("addedMessages", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(view);
		}

		private static T FindForm<T>() where T : Form
		{
			foreach (Form f in Application.OpenForms)
				if (f is T) return (T)f;
			return null;
		}

		private static T Find<T>(Control parent) where T : Control
		{
			foreach (Control c in parent.Controls) {
				T found = c as T ?? Find<T>(c);
				if (found != null) return found;
			}
			return null;
		}

		private static bool WaitFor(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(15);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return done();
		}
	}
}
