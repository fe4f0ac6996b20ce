using System;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// Asks the service for the state of the configured account when started, when the account
	/// changes and every CheckMinutes, and tells the program (AppEvents.AccountStatusChanged).
	/// </summary>
	public class AccountStatusUpdater
	{
		#region Fields
		public const int CheckMinutes = 10;
		public static readonly AccountStatusUpdater Instance = new AccountStatusUpdater();

		private AutoResetEvent wake = new AutoResetEvent(false);
		private bool started;
		private bool available;
		private AccountStatusEnum status = AccountStatusEnum.OtherError;
		#endregion

		private AccountStatusUpdater() {}

		#region Properties
		/// <summary>
		/// The service answered at least once for the current account.
		/// </summary>
		public bool IsAccountStatusAvailable { get { return available; } }

		public bool IsAccountOK { get { return available && status == AccountStatusEnum.OK; } }

		/// <summary>
		/// The service does not know the login or the password.
		/// </summary>
		public bool IsAccountInvalid {
			get {
				return available && (status == AccountStatusEnum.InvalidName || status == AccountStatusEnum.NotExists
					|| status == AccountStatusEnum.PasswordIncorrect);
			}
		}

		/// <summary>
		/// The account may not download: disabled, or its trial is over (not paid).
		/// </summary>
		public bool IsAccountDisabled {
			get { return available && (status == AccountStatusEnum.Disabled || status == AccountStatusEnum.TrialExpired); }
		}

		public bool DownloadLimitReached { get { return available && status == AccountStatusEnum.DownloadLimit; } }
		#endregion

		/// <summary>
		/// Starts the checks on a worker thread; only the first call does.
		/// </summary>
		public void Start()
		{
			lock (this) {
				if (started) {
					return;
				}
				started = true;
			}
			AppEvents.AccountChanged += delegate {
				available = false;
				wake.Set();
			};
			ThreadUtil.StartThread("AccountStatusUpdater", new ThreadStart(Run));
		}

		private void Run()
		{
			for (;;) {
				Check();
				wake.WaitOne(TimeSpan.FromMinutes(CheckMinutes));
			}
		}

		/// <summary>
		/// One check; a failed call leaves the last known state.
		/// </summary>
		private void Check()
		{
			if (!AppConfig.Instance.IsAccountConfigured) {
				available = false;
				return;
			}
			try {
				long days;
				bool managed;
				using (RpcClient client = new RpcClient()) {
					status = client.GetAccountStatus(out days, out managed);
				}
				available = true;
				AppEvents.FireAccountStatusChanged(status, 0, Program.RenameAllowed);
				AppEvents.FireStatusChanged();
			} catch (Exception e) {
				AppLog.Log("AccountStatusUpdater", e);
			}
		}
	}
}
