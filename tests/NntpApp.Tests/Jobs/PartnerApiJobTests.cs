using NntpApp.nntp;
using NntpApp.nntp.api;
using NntpApp.nntp.server;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 17, partner API: the flat rate command. An account whose check gave no flat rate (the
	/// service stand-in answers unpaid) cannot switch it on, whichever action is asked.
	/// </summary>
	public class PartnerApiJobTests
	{
		[Theory]
		[InlineData("1200")]
		[InlineData("1208")]
		public void FlatrateStaysOffWithoutTheAccountsFlatrate(string action)
		{
			WebTestApp.Init();
			// the commands the API calls, as the main window registers them
			if (AppCommands.Instance == null)
				ZalraDor.nntp.AppCommandsWindowsZalraDor.Init();
			APIServer.Instance.Init();
			Assert.False(AppConfig.Instance.GetFlatrateEnabled());

			string reply = WebTestApp.Request(Partner.Instance.GetApiPort(), "GET", "/flatrate?action=" + action, null);

			Assert.StartsWith("HTTP/1.1 200", reply);
			Assert.EndsWith("{\"1224\":false}", reply);
			Assert.False(AppConfig.Instance.GetFlatrateActivated());
		}
	}
}
