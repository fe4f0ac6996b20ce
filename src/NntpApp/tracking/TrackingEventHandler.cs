/*
 * Delegate for tracking events that carries only the sender and no event arguments.
 */
namespace NntpApp.tracking
{
	public delegate void TrackingEventHandler(object sender);
}
