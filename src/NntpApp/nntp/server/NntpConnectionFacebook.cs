/*
 * Holds a small record for one server part and a set of static permission checks, each recomputed
 * on every read from the shared AppConfig and AccountStatusUpdater singletons, so results follow
 * account changes without caching. Every check except TrialExpired needs a configured account.
 */
namespace NntpApp.nntp.server
{
	public class ServerPart
	{
		public int PartNum;
		public string MessageID;
		public int Size;
	}
	
	public class ServerPermission
	{
		public static bool ChatWriteAllowed {
			get {
				return AppConfig.Instance.IsAccountConfigured
					&& !AppConfig.Instance.IsTrialAccount
					&& !AppConfig.Instance.IsTrialExpired();
			}
		}
		/// <summary>
		/// Either rename rights or chat admin status is enough here, and trial accounts are not
		/// excluded.
		/// </summary>
		public static bool ChatKickvotingAllowed {
			get {
				return AppConfig.Instance.IsAccountConfigured
					&& (Program.RenameAllowed || Program.IsChatAdmin)
					&& !AppConfig.Instance.IsTrialExpired();
			}
		}
		public static bool GarnefenRenameAllowed {
			get {
				return AppConfig.Instance.IsAccountConfigured
					&& Program.RenameAllowed
					&& !AppConfig.Instance.IsTrialExpired();
			}
		}
		public static bool CreateCommentAllowed {
			get {
				return AppConfig.Instance.IsAccountConfigured
					&& !AppConfig.Instance.IsTrialExpired()
					&& !AppConfig.Instance.IsTrialAccount
					&& !AppConfig.Instance.IsExtraAccount();
			}
		}
		public static bool CreateUploadAllowed {
			get {
				return AppConfig.Instance.IsAccountConfigured;
			}
		}
		public static bool CreateNzbAllowed {
			get {
				return AppConfig.Instance.IsAccountConfigured
					&& !AppConfig.Instance.IsTrialExpired();
			}
		}
		public static bool FlatrateAvailable {
			get {
				return AppConfig.Instance.IsAccountConfigured
					&& !AppConfig.Instance.IsTrialAccount;
			}
		}
		/// <summary>
		/// Also true for a disabled account, and for a reached download limit on a trial account or
		/// on one without flatrate; an unconfigured account is never counted as expired.
		/// </summary>
		public static bool TrialExpired {
			get {
				if (!AppConfig.Instance.IsAccountConfigured)
					return false;

				if (AccountStatusUpdater.Instance.IsAccountDisabled)
					return true;

				if (AccountStatusUpdater.Instance.DownloadLimitReached)
				{
                    if (AppConfig.Instance.IsTrialAccount || !AppConfig.Instance.GetFlatrateEnabled())
						return true;
				}

				return false;
			}
		}
		/// <summary>
		/// The configured check is needed because TrialExpired returns false for an unconfigured
		/// account, which would otherwise let it download.
		/// </summary>
		public static bool DownloadAllowed {
			get {
				return AppConfig.Instance.IsAccountConfigured
					&& !ServerPermission.TrialExpired;
			}
		}
	}
}
