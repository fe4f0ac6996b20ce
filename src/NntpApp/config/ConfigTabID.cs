/*
 * Identifies configuration tabs; tabNone comes first, so it is the default value.
 */
namespace NntpApp.config
{
	public enum ConfigTabID
	{
		tabNone,
		tabAccount,
		tabDownload,
		tabChat,
		tabMisc,
		tabNotification,
		tabProxyserver,
		tabWeb
	}
}
