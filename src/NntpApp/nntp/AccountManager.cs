using NntpApp.nntp.server;

namespace NntpApp.nntp
{
	/// <summary>
	/// The program's account: the configured one, whose state the status updater keeps.
	/// </summary>
	public class AccountManager
	{
		public static readonly AccountManager Instance = new AccountManager();

		private AccountManager() {}

		public AccountStatusUpdater MainAccount {
			get { return AccountStatusUpdater.Instance; }
		}
	}
}
