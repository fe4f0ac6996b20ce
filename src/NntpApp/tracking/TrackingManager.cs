/*
 * The base class for usage tracking. Code logs events and registers controls through the static
 * Instance, which an implementation such as NoTrackingManager sets at startup. Instance stays null
 * until that happens.
 */
using System;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.tracking.tracker;

namespace NntpApp.tracking {
    public abstract class TrackingManager {

        public static TrackingManager Instance;

        public abstract void SetLocalizedTrackingResourceForControl(Control c, XResource resources);
        public abstract void Log(TrackingEntryType type, TrackingItem item);
        public abstract void Log(TrackingEntryType type, Object item);
        public abstract void Log(TrackingEntryType type, Object item, Object subitem);
        public abstract void OverrideDescFromResource(TrackingItemDesc desc, XResource resources, string key);
        public abstract void EnableTracking(Object parent, Object c);
        public abstract void IgnoreInTrackingPath(Object c);
        public abstract void AddParent(Object c, Object parent);
    }
}
