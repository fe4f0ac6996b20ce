/*
 * Base for context menus over Garnefen items; the current selection comes from a delegate given to
 * SetSelectionSource.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.controls;

namespace NntpApp.garnefen {
    public class GarnefenContextControlBase : ContextMenuBase {

        public bool OpenNewsgroupVisible = true;

        public GarnefenContextControlBase() {
        }

        /// <summary>
        /// With no source set, returns a new empty list.
        /// </summary>
        protected List<Garnefen> GetSelectedThreadList() {
            if (source == null) return new List<Garnefen>();
            return source();
        }

        public void SetSelectionSource(SelectionSource source) {
            this.source = source;
        }

        public delegate List<Garnefen> SelectionSource();
        private SelectionSource source;
    }
}
