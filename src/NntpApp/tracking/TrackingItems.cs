/*
 * A list of tracking items whose Add overloads wrap plain objects, optionally with a part and
 * sub-item, into TrackingItem entries.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.tracking {

    public class TrackingItems : List<TrackingItem> {

        public TrackingItems() : base() {
        }

        public void Add(object item, object subItem) {
            Add(new TrackingItem(item, subItem));
        }

        public void Add(object item) {
            // An existing TrackingItem is added as it is rather than wrapped a second time.
            if (item is TrackingItem)
                base.Add((TrackingItem)item);
            else
                base.Add(new TrackingItem(item));
        }

        public void Add(object item, string part, object subItem) {
            Add(new TrackingItem(item, part, subItem));
        }
    }
}
