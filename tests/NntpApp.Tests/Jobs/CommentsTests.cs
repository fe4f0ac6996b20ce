using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.server;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 12, comments and ratings: a thread's comment page shows the comments and the rating
	/// the service holds; writing one is refused for the stand-in's accounts, which are all unpaid.
	/// </summary>
	public class CommentsTests
	{
		[Fact]
		public void ThreadTabShowsRatedCommentAndRefusesWritingForUnpaidAccount()
		{
			string title = "comments job " + Guid.NewGuid().ToString("N");
			string text = "nice " + Guid.NewGuid().ToString("N");
			BackendServers.Post(title, "text");
			GroupsJob.Run(main => {
				Garnefen thread = GroupsJob.OpenGroupThread(main, title);
				Comment comment = new Comment();
				comment.ThreadID = thread.GarnefenID;
				comment.Author = "reader";
				comment.Text = text;
				comment.Rating = 50;
				comment.Language = Settings.Language;
				using (RpcClient rpc = RpcClient.Edit())
					rpc.CreateComment(comment, false);

				AppCommandsWindows.Instance.GarnefenList_OnDoubleClick(main, thread, "subject");
				ZalraDor.garnefen.GarnefenTab tab = null;
				Assert.True(GroupsJob.WaitFor(() => (tab = GroupsJob.Find<ZalraDor.garnefen.GarnefenTab>(main)) != null));
				tab.SelectView(GarnefenView.Comments);
				ZalraDor.garnefen.ThreadCommentControl view = GroupsJob.Find<ZalraDor.garnefen.ThreadCommentControl>(tab);
				Assert.True(GroupsJob.WaitFor(() => {
					List<Comment> shown = (List<Comment>)GroupsJob.Field(view, "comments");
					return shown != null && shown.Exists(c => c.Text == text);
				}));
				Assert.True(((NntpApp.controls.RatingControl)GroupsJob.Field(view, "avgRatingComments")).SelectedStar > 0);
				// a neutral verdict is shown with the neutral icon
				NntpApp.nntp.chat.ChatMessageControl messages = (NntpApp.nntp.chat.ChatMessageControl)GroupsJob.Field(view, "messageComment");
				List<NntpApp.nntp.chat.ChatMessage> added = (List<NntpApp.nntp.chat.ChatMessage>)typeof(NntpApp.nntp.chat.ChatMessageControl)
					.GetField("addedMessages", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(messages);
				Assert.True(GroupsJob.WaitFor(() => added.Exists(m => m.Message == text)));
				Assert.Equal(XImage.RatingNeutral, added.Find(m => m.Message == text).Image);

				List<string> opened = JobsWindow.Open(() => ((Control)GroupsJob.Field(view, "commentText")).Text = "mine");
				Assert.Contains("InfoFeatureNotAvailable", opened);
				using (RpcClient rpc = RpcClient.Edit())
					Assert.DoesNotContain(rpc.GetComments(thread.GarnefenID), c => c.Text == "mine");
			});
		}

		/// <summary>
		/// A click into the comment box of an account that may not write shows the refusal once
		/// (Mono focuses a clicked box twice: the text box's own handling and the control's, the
		/// second after the refusal is closed); the user can leave the box, and a click back into
		/// it is a new attempt that is refused again.
		/// </summary>
		[Fact]
		public void RefusalShowsOnceForEachClickIntoTheCommentBox()
		{
			string title = "refusal job " + Guid.NewGuid().ToString("N");
			BackendServers.Post(title, "text");
			int first = 0, shown = 0;
			bool left = false;
			GroupsJob.Run(main => {
				Garnefen thread = GroupsJob.OpenGroupThread(main, title);
				AppCommandsWindows.Instance.GarnefenList_OnDoubleClick(main, thread, "subject");
				ZalraDor.garnefen.GarnefenTab tab = null;
				Assert.True(GroupsJob.WaitFor(() => (tab = GroupsJob.Find<ZalraDor.garnefen.GarnefenTab>(main)) != null));
				tab.SelectView(GarnefenView.Comments);
				ZalraDor.garnefen.ThreadCommentControl view = GroupsJob.Find<ZalraDor.garnefen.ThreadCommentControl>(tab);
				Timer closer = new Timer();
				closer.Interval = 300;
				closer.Tick += delegate {
					foreach (Form f in new List<Form>(System.Linq.Enumerable.OfType<ZalraDor.forms.InfoFeatureNotAvailable>(Application.OpenForms))) {
						shown++;
						f.Close();
					}
				};
				closer.Start();
				try {
					// a click as the window system hands it to the box, button down and up; the
					// refusals it opens show and are closed before it returns
					Control box = (Control)GroupsJob.Field(view, "commentText");
					System.Reflection.MethodInfo wndProc = typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
					Action click = () => {
						foreach (int msg in new[] { 0x0201, 0x0202 })
							wndProc.Invoke(box, new object[] { Message.Create(box.Handle, msg, (IntPtr)(msg == 0x0201 ? 1 : 0), (IntPtr)((5 << 16) | 5)) });
						Application.DoEvents();
					};
					click();
					first = shown;
					// the user goes on to the list of comments
					((Control)GroupsJob.Field(view, "messageComment")).Focus();
					left = !box.Focused;
					click();
				} finally {
					closer.Stop();
				}
			});
			Assert.Equal(1, first);
			Assert.True(left);
			Assert.Equal(2, shown);
		}
	}
}
