/*
 * Checks the update path of the desktop program against the running service, signed in as admin.
 * The update check is asked over RPC directly. The no-update message, the update statistics and
 * the release manager are opened through JobsWindow.Open, whose list names the forms each call
 * showed. The second test connects the release manager with the release password from the
 * environment or a built-in default. It takes the update button's enabled state as the sign that
 * the version list loaded.
 */
using System;
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.update;
using NntpApp.update;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>Job 13: the update check asks the service, the update statistics and the release manager open.</summary>
	public class UpdatesJobTests
	{
		[Fact]
		public void UpdateCheckFindsNoNewerVersionAndTheStatisticsOpen()
		{
			UpdateVersionInfo found = new UpdateVersionInfo();
			List<string> noUpdate = null, stats = null, releases = null;
			JobsWindow.Run("admin", new string[0], main => {
				// The update check goes through a client of the keep-alive check server type.
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.zalraDorKeepAliveCheck))
					found = rpc.UpdateCheck(UpdateCheckMode.UserRequest);
				noUpdate = JobsWindow.Open(() => DownloadUpdateForm.ShowMsgNoUpdate());
				stats = JobsWindow.Open(() => new ZalraDor.nntp.update.UpdateStatisticsForm().Show());
				releases = JobsWindow.Open(() => new NntpApp.admin.ReleaseManageForm().Show());
			});
			// A null answer means the service offers no newer version.
			Assert.Null(found);
			// Exactly one form is shown by the no-update message.
			Assert.Single(noUpdate);
			Assert.Equal(new[] { "UpdateStatisticsForm" }, stats);
			Assert.Equal(new[] { "ReleaseManageForm" }, releases);
		}

		/// <summary>The release manager connects with the release password that the README names (scripts/rpcserver.sh's default).</summary>
		[Fact]
		public void ReleaseManagerConnectsWithTheReadmePassword()
		{
			List<string> shown = null;
			bool listed = false;
			JobsWindow.Run("admin", new string[0], main => {
				NntpApp.admin.ReleaseManageForm form = new NntpApp.admin.ReleaseManageForm();
				form.Show();
				((System.Windows.Forms.TextBox)GroupsJob.Field(form, "textBoxPassword")).Text = Environment.GetEnvironmentVariable("RPC_RELEASE_PASSWORD") ?? "releasepw";
				// An empty list means the connect click opened no form, such as an error dialog.
				shown = JobsWindow.Open(() => ((System.Windows.Forms.Button)GroupsJob.Field(form, "buttonConnect")).PerformClick());
				// the version list has loaded
				listed = ((System.Windows.Forms.Button)GroupsJob.Field(form, "buttonUpdate")).Enabled;
				form.Close();
			});
			Assert.Empty(shown);
			Assert.True(listed);
		}
	}
}
