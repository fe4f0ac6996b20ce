namespace NntpApp.nntp.config {
	public enum ConfigTarget {
		UNKNOWN, Watch, TransferList, News, LoginAccount, ConfigServerList, network, config_form_auto, Window, Transfers, SpeedLimit, ShowDownloadList, Servers, ServerSpeed, Server, PAGE_GENERAL, Log, History, Help, Group, FilesFolder, DownloadsUI, DownloadPath, DownloadHistory, DisplayOptions, DataUsage, DOWNLOAD_WIZARD, ConfigWeb, ConfigServerSample, ConfigNewsDownload, ConfigNews, ConfigChat, ConfigAccount, Comments, CommentHistory, ChatOptions, CONNECTION, ApplicationOptions, AccountWrongPassword, ACCOUNT,
		// the pages that callers name otherwise
		Account = ConfigAccount, Chat = ConfigChat, Nickname = ConfigChat, COMMUNITY = ConfigChat, Download = ConfigNewsDownload, Speeflimit = ConfigNewsDownload, NetworkSpeed = ConfigNewsDownload
	}
}
