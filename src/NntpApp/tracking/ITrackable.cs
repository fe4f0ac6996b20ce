/*
 * Lets an object take part in tracking: gather its items and children into the given collections,
 * turn tracking on, and describe a sub-item.
 */
using System.Collections.Generic;

namespace NntpApp.tracking
{
	public interface ITrackable
	{
		void GetTrackableItems(TrackingItems trackables, List<object> children);
		void EnableTracking();
		TrackingItemDesc GetDescription(TrackingItem subItem);
	}
}
