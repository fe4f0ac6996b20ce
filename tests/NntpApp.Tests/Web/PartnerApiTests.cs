/*
 * Sends raw HTTP requests to the partner API and checks its JSON replies against the program's
 * pause state.
 */
using NntpApp.nntp;
using NntpApp.nntp.api;
using NntpApp.nntp.server;
using Xunit;

namespace NntpApp.Tests
{
	public class PartnerApiTests
	{
		/// <summary>
		/// WebTestApp.Init sets the program up once per test run. Then the API server is started
		/// and the partner's port is returned.
		/// </summary>
		private static int StartApi()
		{
			WebTestApp.Init();
			APIServer.Instance.Init();
			return Partner.Instance.GetApiPort();
		}

		[Fact]
		public void StatusReportsPauseStateAndDownloadFolder()
		{
			int port = StartApi();
			// The pause is shared program state, so it is cleared before the request.
			AppEvents.SetPauseDownloads(false);

			string reply = WebTestApp.Request(port, "GET", "/status", null);

			Assert.StartsWith("HTTP/1.1 200", reply);
			Assert.Contains("Content-Type: application/json", reply);
			Assert.Contains("\"1310\":false", reply);
			Assert.Contains("\"1500\":", reply);
		}

		[Fact]
		public void PauseActionsSetClearAndToggleThePause()
		{
			int port = StartApi();
			AppEvents.SetPauseDownloads(false);

			// Each reply is checked for the value under 1278. Action 1254 sets it, an unknown
			// action leaves it, 1262 flips it each time and 1244 clears it.
			Assert.Contains("{\"1278\":true}", WebTestApp.Request(port, "GET", "/pause?action=1254", null));
			Assert.True(AppEvents.IsPaused);
			Assert.Contains("{\"1278\":true}", WebTestApp.Request(port, "GET", "/pause?action=other", null));
			Assert.Contains("{\"1278\":false}", WebTestApp.Request(port, "GET", "/pause?action=1262", null));
			Assert.Contains("{\"1278\":true}", WebTestApp.Request(port, "GET", "/pause?action=1262", null));
			Assert.Contains("{\"1278\":false}", WebTestApp.Request(port, "GET", "/pause?action=1244", null));
			Assert.False(AppEvents.IsPaused);
		}
	}
}
