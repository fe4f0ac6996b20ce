/*
 * Kinds of tracking log entry: plain information or a click.
 */
namespace NntpApp.tracking
{
	public enum TrackingEntryType
	{
		Info,
		Click
	}
}
