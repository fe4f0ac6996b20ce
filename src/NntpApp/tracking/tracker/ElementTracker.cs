using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace NntpApp.tracking.tracker
{
	/// <summary>
	/// Base of the trackers of one kind of element: how its clicks are hooked, which items and
	/// children it has, and how an item is described.
	/// </summary>
	public abstract class ElementTracker
	{
		protected ElementTracker()
		{
		}

		public abstract void EnableTracking(Object element);
		public abstract void GetTrackableItems(Object element, TrackingItems trackables, List<object> children);
		public abstract TrackingItemDesc GetDescription(TrackingItem item);

		/// <summary>
		/// Puts a handler in front of the handlers already attached to a component's event, where
		/// the event is stored in the component's Events list under the static key field named
		/// eventKeyField (e.g. "EventClick" of Control).
		/// </summary>
		protected void PrependEventListEventHandler(Component component, string eventKeyField, Delegate handler)
		{
			if (component == null)
				return;

			object key = null;
			for (Type t = component.GetType(); t != null && key == null; t = t.BaseType)
			{
				FieldInfo field = t.GetField(eventKeyField, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
				if (field != null)
					key = field.GetValue(null);
			}
			if (key == null)
				return;

			PropertyInfo eventsProperty = typeof(Component).GetProperty("Events", BindingFlags.Instance | BindingFlags.NonPublic);
			EventHandlerList events = (EventHandlerList)eventsProperty.GetValue(component, null);

			Delegate existing = events[key];
			events.RemoveHandler(key, existing);
			events.AddHandler(key, Delegate.Combine(handler, existing));
		}
	}
}
