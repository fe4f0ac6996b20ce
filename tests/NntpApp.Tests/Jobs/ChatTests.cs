using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
					// as the chat settings tab renames: the settings and the service
					ChatUtil.SetNickname(me);
					ChatUtil.SetServerNickname(me);
					JobsWindow.Open(delegate { ZalradorLinkUtil.OpenLink(main, "zalrador:?v=chat", false); });
					Assert.True(main.IsChatTabSelected());
					ChatMessageControl view = Find<ChatMessageControl>(Find<ChatTab>(main));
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

		[Fact]
		public void BanRequestStartsAVoteWhoseYesBansTheUser()
		{
			JobsWindow.Run("admin", new string[0], main => {
				ChatMessageControl view = OpenChat(main);
				string victim = "eve" + Guid.NewGuid().ToString("N").Substring(0, 8);
				// the chat view's context menu on the user's name: "request a ban"
				SetField(view, "mouseOverNickname", victim);
				((MenuItem)GetField(view, "miBanRequest")).PerformClick();
				ChatBanRequestForm request = FindForm<ChatBanRequestForm>();
				((Button)GetField(request, "request")).PerformClick();

				// the service asks the room to vote; a yes bans the user, and the room is told
				ChatBanVoteForm vote = null;
				Assert.True(WaitFor(() => (vote = FindForm<ChatBanVoteForm>()) != null));
				Assert.Equal(victim, ((Label)GetField(vote, "labelUsername")).Text);
				((Button)GetField(vote, "buttonYes")).PerformClick();
				Assert.True(WaitFor(() => Shown(view).Exists(m => m.MessageType == ChatMessage.MessageTypeEnum.BannedUser && m.User == victim)));
			});
		}

		/// <summary>
		/// An administrator bans a user for the days typed into the ban form (the command of the
		/// chat view's and the action log's "ban user"): those days reach the service.
		/// </summary>
		[Fact]
		public void BanForTypedDaysBansTheUser()
		{
			string victim = "mallory" + Guid.NewGuid().ToString("N").Substring(0, 8);
			List<ActionLog> log = null;
			JobsWindow.Run("admin", new string[0], main => {
				System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
				t.Interval = 100;
				t.Tick += delegate {
					ChatBanForm form = FindForm<ChatBanForm>();
					if (form == null || !form.Visible) return;
					t.Stop();
					((NumericUpDown)GetField(form, "daysNud")).Text = "3";
					((TextBox)GetField(form, "comment")).Text = "typed days";
					((Button)GetField(form, "ok")).PerformClick();
				};
				t.Start();
				ChatUtilWindows.BanUser(victim);
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Chat))
					log = rpc.GetLogEntries();
			});
			Assert.Contains(log, a => a.Action == "ban_chat_user" && a.Param1 == victim && a.Param2 == "3");
		}

		[Fact]
		public void SmileysAreRefusedToTheUnpaidAccountAndShownAsPictures()
		{
			JobsWindow.Run("tester", new string[0], main => {
				ChatMessageControl view = OpenChat(main);
				ChatTab tab = Find<ChatTab>(main);
				List<string> opened = JobsWindow.Open(() => typeof(ChatTab).GetMethod("linkLabelSmiley_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tab, new object[] { null, null }));
				Assert.Equal(new[] { "InfoFeatureNotAvailable" }, opened);

				string text = "smile " + Guid.NewGuid().ToString("N") + " :-)";
				using (RpcClient rpc = RpcClient.Chat())
					Assert.Null(rpc.ChatSendMessage(text, false));
				ChatMessage shown = null;
				Assert.True(WaitFor(() => (shown = Shown(view).Find(m => m.Message == text)) != null));
				object elements = GetField(view, "messageToElements");
				System.Collections.IEnumerable els = (System.Collections.IEnumerable)elements.GetType().GetProperty("Item").GetValue(elements, new object[] { shown });
				Assert.Contains(els.Cast<object>(), e => e.GetType().Name == "ElImage");
			});
		}

		[Fact]
		public void CommentHistoryShowsCommentsWrittenToTheChat()
		{
			string title = "comment history " + Guid.NewGuid().ToString("N");
			string text = "seen " + Guid.NewGuid().ToString("N");
			BackendServers.Post(title, "text");
			JobsWindow.Run("tester", new string[0], main => {
				NntpApp.util.XResource r = NntpApp.controls.ApplicationMainMenu.resources;
				ToolStripMenuItem item = main.mainMenu.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.OfType<ToolStripMenuItem>())
					.First(m => m.Name == r["menu.tools.manageReadComments"]);
				item.PerformClick();
				NntpApp.chat.CommentHistoryTab tab = null;
				Assert.True(WaitFor(() => (tab = Find<NntpApp.chat.CommentHistoryTab>(main)) != null));
				ChatMessageControl view = Find<ChatMessageControl>(tab);

				Garnefen thread = null;
				Assert.True(WaitFor(() => {
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Local))
						thread = rpc.GetGroupThreads(BackendServers.Group, "end", 0, 20, true).Threads.Find(t => t.Title == title);
					return thread != null;
				}));
				Comment comment = new Comment();
				comment.ThreadID = thread.GarnefenID;
				comment.Text = text;
				comment.Rating = 80;
				using (RpcClient rpc = RpcClient.Edit())
					rpc.CreateComment(comment, true);
				Assert.True(WaitFor(() => Shown(view).Exists(m => m.MessageType == ChatMessage.MessageTypeEnum.Comment && m.CommentText == text)));
			});
		}

		[Fact]
		public void VirtualDiscussionFollowsTheMessagesOfAUser()
		{
			JobsWindow.Run("tester", new string[0], main => {
				ChatMessageControl view = OpenChat(main);
				string text = "topic " + Guid.NewGuid().ToString("N");
				using (RpcClient rpc = RpcClient.Chat())
					Assert.Null(rpc.ChatSendMessage(text, false));
				ChatMessage shown = null;
				Assert.True(WaitFor(() => (shown = Shown(view).Find(m => m.Message == text)) != null));

				// the chat view's context menu on the message: "follow discussion"
				SetField(view, "mouseOverMessage", shown);
				view.miDiscussion.PerformClick();
				ChatVirtualDiscussionForm discussion = FindForm<ChatVirtualDiscussionForm>();
				Assert.NotNull(discussion);
				try {
					ChatMessageControl follow = Find<ChatMessageControl>(discussion);
					Assert.True(WaitFor(() => Shown(follow).Exists(m => m.Message == text)));
					// a later message of the user comes in live
					string later = "more " + Guid.NewGuid().ToString("N");
					using (RpcClient rpc = RpcClient.Chat())
						Assert.Null(rpc.ChatSendMessage(later, false));
					Assert.True(WaitFor(() => Shown(follow).Exists(m => m.Message == later)));
				} finally {
					discussion.Close();
				}
			});
		}

		/// <summary>
		/// A listener that leaves while a message is delivered does not keep that message from the
		/// listeners after it.
		/// </summary>
		[Fact]
		public void ListenerLeavingDuringDeliveryKeepsTheOthers()
		{
			string text = "leave " + Guid.NewGuid().ToString("N");
			bool got = false;
			JobsWindow.Run("tester", new string[0], main => {
				OpenChat(main);
				RpcClient.ChatMessageReceivedDlg leaving = null;
				leaving = m => { ChatServerConnection.Instance.RemoveListener(leaving); return true; };
				RpcClient.ChatMessageReceivedDlg after = m => { got |= m.Message == text; return true; };
				ChatServerConnection.Instance.AddListener(leaving);
				ChatServerConnection.Instance.AddListener(after);
				try {
					ChatUtilWindows.SendMessage(text);
					WaitFor(() => got);
				} finally {
					ChatServerConnection.Instance.RemoveListener(after);
				}
			});
			Assert.True(got);
		}

		/// <summary>Opens the chat tab by its link and waits for the chat connection; returns the tab's view.</summary>
		private static ChatMessageControl OpenChat(ZalraDor.forms.ZalraDorForm main)
		{
			if (ChatUtil.IsAnonymous(ChatUtil.GetNickname()))
				ChatUtil.SetNickname("bob" + Guid.NewGuid().ToString("N").Substring(0, 8));
			JobsWindow.Open(delegate { ZalradorLinkUtil.OpenLink(main, "zalrador:?v=chat", false); });
			Assert.True(main.IsChatTabSelected());
			Assert.True(WaitFor(() => ChatServerConnection.Instance.IsConnected
				&& Array.Exists(ChatServerConnection.Instance.GetUserList(), u => u.Nickname == ChatUtil.GetNickname())));
			return Find<ChatMessageControl>(Find<ChatTab>(main));
		}

		private static object GetField(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		private static void SetField(object o, string name, object value)
		{
			o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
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
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return done();
		}
	}
}
