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
				comment.Rating = 100;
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

				List<string> opened = JobsWindow.Open(() => ((Control)GroupsJob.Field(view, "commentText")).Text = "mine");
				Assert.Contains("InfoFeatureNotAvailable", opened);
				using (RpcClient rpc = RpcClient.Edit())
					Assert.DoesNotContain(rpc.GetComments(thread.GarnefenID), c => c.Text == "mine");
			});
		}
	}
}
