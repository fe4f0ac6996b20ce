namespace NntpApp.nntp.proxy {
	/// <summary>
	/// The proxy the connections go through; kept with the settings (AppConfig.ProxyConfig,
	/// AppConfig.SaveProxyConfig).
	/// </summary>
	public class ProxyConfig {
		public ProxyType	ProxyType;
		public string		ProxyServer = "";
		public int			ProxyPort = 1080;
		public string		ProxyLogin = "";
		public string		ProxyPassword = "";
	}
}
