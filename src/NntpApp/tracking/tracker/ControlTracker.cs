/*
 * Tracks Windows Forms controls. It hooks a click handler that logs a Click entry through
 * TrackingManager.Instance, and it describes controls by Name and Text. When the tracking tree is
 * walked, a control without children is itself a trackable item, while a container passes its
 * child controls on to be walked.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.tracking;

namespace NntpApp.tracking.tracker {
    public class ControlTracker : ElementTracker {

        public ControlTracker() {
        }

        protected void EnableClickTracking(Control c) {
            // The handler is placed before the control's existing click handlers.
            PrependEventListEventHandler(c, "EventClick", new EventHandler(Handle_TrackControlClick));
        }

        public override void EnableTracking(Object c) {
            EnableClickTracking(c as Control);
        }

        public override void GetTrackableItems(Object element, TrackingItems trackables, List<object> children) {
            Control c = element as Control;
            if (c.Controls.Count == 0) {
                trackables.Add(element);
            } else {
                foreach (Control child in c.Controls)
                    children.Add(child);
            }
            // Context menus are walked as children whether or not the control has child controls.
            if (c.ContextMenuStrip != null)
                children.Add(c.ContextMenuStrip);
            if (c.ContextMenu != null)
                children.Add(c.ContextMenu);
        }

        public static void Handle_TrackControlClick(Object sender, EventArgs args) {
            TrackingManager.Instance.Log(TrackingEntryType.Click, sender as Control);
        }

        public override TrackingItemDesc GetDescription(TrackingItem item) {
            Control c = item.Main as Control;
            return new TrackingItemDesc(c.Name, c.Text, null);
        }
    }
}
