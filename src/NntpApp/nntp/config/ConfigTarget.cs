namespace NntpApp.nntp.config {
	public enum ConfigTarget {
		UNKNOWN, Download, Chat, Account, Watch, TransferList, News, LoginAccount, ConfigServerList, COMMUNITY, network, config_form_auto, Window, Transfers, Speeflimit, SpeedLimit, ShowDownloadList, Servers, ServerSpeed, Server, PAGE_GENERAL, Nickname, NetworkSpeed, Log, History, Help, Group, FilesFolder, DownloadsUI, DownloadPath, DownloadHistory, DisplayOptions, DataUsage, DOWNLOAD_WIZARD, ConfigWeb, ConfigServerSample, ConfigNewsDownload, ConfigNews, ConfigChat, ConfigAccount, Comments, CommentHistory, ChatOptions, CONNECTION, ApplicationOptions, AccountWrongPassword, ACCOUNT
	}
}
