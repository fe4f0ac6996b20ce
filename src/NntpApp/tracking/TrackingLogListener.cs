/*
 * Receives tracking log entries one at a time through Log.
 */
namespace NntpApp.tracking
{
	public interface TrackingLogListener
	{
		void Log(TrackingLogEntry entry);
	}
}
