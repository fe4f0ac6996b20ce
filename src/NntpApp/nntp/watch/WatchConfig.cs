namespace NntpApp.nntp.watch
{
	/// <summary>
	/// Parameters for Nntp Watches.
	/// </summary>
	public class WatchConfig
	{
		/// <summary>
		/// MailAddress, MailDaily, MailTime and Language are left at their defaults until set.
		/// </summary>
		public bool NotifyMail;
		public string MailAddress;
		public bool MailDaily;
		public int MailTime;
		public string Language;

		public WatchConfig()
		{

		}
	}
}
