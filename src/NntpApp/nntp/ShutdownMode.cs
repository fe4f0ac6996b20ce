/*
 * Power and exit choices; Shutdown is zero, so an unset value means Shutdown.
 */
namespace NntpApp.nntp {
	public enum ShutdownMode {
		Shutdown,
		Hibernate,
		Standby,
		Exit
	}
}
