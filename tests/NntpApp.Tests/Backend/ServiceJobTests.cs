using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.thumbnail;
using NntpApp.nntp.upload;
using NntpApp.nntp.watch;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Watch lists, uploads, links and the error diagnosis against the stand-in service and the
	/// news server.
	/// </summary>
	public class ServiceJobTests
	{
		public ServiceJobTests()
		{
			BackendServers.Init();
		}

		[Fact]
		public void WatchReportsNewThreadOnce()
		{
			string word = "w" + Guid.NewGuid().ToString("N").Substring(0, 10);
			Watch watch = new Watch();
			watch.Name = word;
			watch.QueryStr = word;
			watch.Enabled = true;
			watch.MaxResults = 10;
			using (RpcClient rpc = new RpcClient()) {
				rpc.WatchSet(watch);
			}
			Assert.True(watch.WatchID > 0);
			BackendServers.Post("Watched " + word + " - \"" + word + ".txt\" (1/1)", word);

			List<WatchResult> first, second;
			using (RpcClient rpc = new RpcClient()) {
				first = rpc.WatchResults(true, true);
				second = rpc.WatchResults(true, true);
				rpc.WatchDelete(watch.WatchID);
			}
			WatchResult found = first.Find(r => r.Watch.WatchID == watch.WatchID);
			Assert.NotNull(found);
			Assert.Equal("Watched " + word, found.Thread.Title);
			Assert.DoesNotContain(second, r => r.Watch.WatchID == watch.WatchID);
		}

		[Fact]
		public void UploadIsListedForItsOwnerOnly()
		{
			Upload upload = new Upload();
			upload.Title = "upload " + Guid.NewGuid().ToString("N");
			upload.Links = new string[] { "http://files.example/a.rar" };
			upload.Newsgroup = BackendServers.Group;
			int total;
			using (RpcClient rpc = RpcClient.Upload()) {
				UploadRPC.CreateUpload(rpc, upload);
				Assert.Contains(UploadRPC.GetUploadList(rpc, "", 0, 0, 100, out total), u => u.ID == upload.ID && u.Title == upload.Title);
			}
			BackendServers.SignIn("admin", "adminpw");
			try {
				using (RpcClient rpc = RpcClient.Upload()) {
					Assert.DoesNotContain(UploadRPC.GetUploadList(rpc, "", 0, 0, 100, out total), u => u.ID == upload.ID);
				}
			} finally {
				BackendServers.SignIn("tester", "secret");
			}
		}

		[Fact]
		public void PostedImageGetsThumbnail()
		{
			string word = "w" + Guid.NewGuid().ToString("N").Substring(0, 10);
			byte[] png;
			using (Bitmap bitmap = new Bitmap(6, 4))
			using (MemoryStream stream = new MemoryStream()) {
				bitmap.Save(stream, ImageFormat.Png);
				png = stream.ToArray();
			}
			BackendServers.PostYenc("Picture " + word + " - \"" + word + ".png\" yEnc (1/1)", word + ".png", png);

			List<Thumbnail> thumbnails = new List<Thumbnail>();
			int total = 0;
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.THUMBNAILS)) {
				rpc.SearchThumbnails(word, 0, 10, ref total, delegate(object param, Thumbnail t, int count) {
					thumbnails.Add(t);
					return true;
				}, null);
			}
			Assert.Equal(1, total);
			Assert.Equal(png, thumbnails[0].Content);
			Assert.Equal(6, thumbnails[0].OrigWidth);
			Assert.Equal(4, thumbnails[0].OrigHeight);
			Assert.Equal(word + ".png", thumbnails[0].FileName);
			Assert.Equal(thumbnails[0].FileID, ((ServerArticle)thumbnails[0].GetArticle()).FileID);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void ErrorDiagnosisTellsWhetherNewsServerAnswers(bool running)
		{
			List<ErrorDiagnosisMessage> messages = new List<ErrorDiagnosisMessage>();
			ManualResetEvent done = new ManualResetEvent(false);
			ErrorDiagnosis diagnosis = new ErrorDiagnosis();
			diagnosis.OnMessage += delegate(ErrorDiagnosisMessage m) { lock (messages) messages.Add(m); };
			diagnosis.Finished += delegate { done.Set(); };
			diagnosis.AddTestServer(BackendServers.Host, running ? BackendServers.NntpPort : 1, true);
			diagnosis.Start();
			Assert.True(done.WaitOne(TimeSpan.FromSeconds(20)));
			Assert.Contains(messages, m => m.ErrorType == (running ? ErrorType.Success : ErrorType.Error));
		}
	}
}
