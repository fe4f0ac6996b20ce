namespace NntpApp.nntp.proxy {
	/// <summary>
	/// NoProxy is zero, so a default ProxyType means no proxy.
	/// </summary>
	public enum ProxyType {
		NoProxy,
		Socks4,
		Socks5,
		Http,
		// SOCKS5 with login and password.
		Socks5Auth
	}
}
