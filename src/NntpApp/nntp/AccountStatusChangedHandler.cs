using NntpApp.nntp.server;

namespace NntpApp.nntp {
	/// <summary>
	/// Will be called to notify user about the state of this account in regard with todays, monatlichen and total volumen
	/// </summary>
	/// <param name="status"></param>
	/// <param name="bytesLeft"></param>
	public delegate void AccountStatusChangedHandler(AccountStatusEnum status, long bytesLeft, bool canRename);
}
