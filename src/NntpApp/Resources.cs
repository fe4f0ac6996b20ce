using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp {
	/// <summary>
	/// The texts shared by the download tabs and the repair form (section "Resources" of the
	/// strings files) and the program's name.
	/// </summary>
	public static class Resources {
		public static readonly XResource Instance = new XResource("Resources");

		public static string AppName {
			get { return Partner.Instance.GetAppName(); }
		}
	}
}
