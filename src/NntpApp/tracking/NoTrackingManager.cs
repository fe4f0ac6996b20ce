/*
 * A tracking manager that records nothing. Initialize installs it as the global
 * TrackingManager.Instance by passing it through AppEvents.InitSingleton, and ignores its
 * trackingAllowed argument. All its overrides have empty bodies, so callers can call
 * TrackingManager.Instance without checking whether tracking is enabled.
 */
using System;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.tracking.tracker;

namespace NntpApp.tracking {

    public class NoTrackingManager : TrackingManager {

        public NoTrackingManager() {
        }

        public static void Initialize(bool trackingAllowed) {
            TrackingManager.Instance = AppEvents.InitSingleton<TrackingManager>(new NoTrackingManager());
        }

        public override void Log(TrackingEntryType type, Object item) {
        }

        public override void Log(TrackingEntryType type, Object item, Object subitem) {
        }

        public override void Log(TrackingEntryType type, TrackingItem item) {
        }

        public override void SetLocalizedTrackingResourceForControl(Control c, XResource resources) {
        }

        public override void OverrideDescFromResource(TrackingItemDesc desc, XResource resources, string key) {
        }

        public override void IgnoreInTrackingPath(Object c) {
        }

        public override void EnableTracking(Object parent, Object c) {
        }

        public override void AddParent(Object c, Object parent) {
        }
    }
}
