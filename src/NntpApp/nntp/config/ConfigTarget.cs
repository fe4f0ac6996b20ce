/*
 * Names the pages of the settings window. The first group counts up from UNKNOWN as 0; the second
 * only gives other names to three of those values.
 */
namespace NntpApp.nntp.config {
	public enum ConfigTarget {
		UNKNOWN, Watch, TransferList, News, LoginAccount, ConfigServerList, network, config_form_auto, Window, SpeedLimit, ShowDownloadList, Servers, ServerSpeed, Server, PAGE_GENERAL, Log, Help, Group, DownloadsUI, DownloadPath, DownloadHistory, DisplayOptions, DataUsage, ConfigWeb, ConfigServerSample, ConfigNewsDownload, ConfigNews, ConfigChat, ConfigAccount, CommentHistory, ChatOptions, CONNECTION, ApplicationOptions, AccountWrongPassword, ACCOUNT,
		// the pages that callers name otherwise
		Account = ConfigAccount, Chat = ConfigChat, Nickname = ConfigChat, COMMUNITY = ConfigChat, Download = ConfigNewsDownload, Speeflimit = ConfigNewsDownload, NetworkSpeed = ConfigNewsDownload,
		/// <summary>
		/// Aliases share their page's number, so a switch cannot list both as cases, and ToString
		/// may give either name.
		/// </summary>
		FilesFolder = ConfigNewsDownload, History = ConfigNewsDownload, Transfers = ConfigNewsDownload, DOWNLOAD_WIZARD = ConfigNewsDownload, Comments = ConfigChat
	}
}
