/*
 * Base class for the panels inside search tabs, with virtual hooks that by default do nothing or
 * return empty text. Init must run first, because the parent it stores is the tab whose title
 * SetSearch changes through the main window's tab control. That parent is also what GetSearchForm
 * returns. Close runs the callback set by SetCloseCommand, if one was set.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.search {
	public class SearchPanel : UserControl {
		private static XResource		resources = new XResource("Search");

		/// <summary>
		/// callback erfolgt, wenn das Panel geschlossen wird
		/// </summary>
		private ThreadStart		onClose;

		private Control			myParent;

		public SearchPanel() {
		}

		public virtual void ResetModified() {
		}

		public virtual bool IsModified() {
			return false;
		}

		public void Init(Control myParent) {
			this.myParent = myParent;
		}


	    public virtual void CmdStartSearch() {
	    }

        public virtual void CmdSelected() {
        }

        public virtual string GetSearchText() {
            return string.Empty;
        }

        public virtual void SetSearchText(string text) {
        }

		public void SetCloseCommand(ThreadStart onClose) {
			this.onClose = onClose;
		}

		private void SetTitle(String title) {
			WinUtil.MainWindow.GetTabControl().SetTabTitle(this.myParent, title);
		}

		public void SetSearch(String search) {
            SetTitle(resources["tab_search"] + " " + search);
		}

        protected SearchTabBase     GetSearchForm() {
            // Returns null when the parent was never set or is not a SearchTabBase, so callers
            // must check the result.
            if (myParent is SearchTabBase)
                return (SearchTabBase)myParent;
            return null;
        }

		///////////////////////////////////////////////////////////////////////////////////////////////
		/// private methods							  //
		///////////////////////////////////////////////////////////////////////////////////////////////

		private void InitializeComponent() {
            this.SuspendLayout();
            // 
            // SearchPanel
            // 
            this.Name = "SearchPanel";
            this.Size = new System.Drawing.Size(539, 412);
            this.ResumeLayout(false);
		}

		public void Close() {
			if (onClose != null)
				onClose();
		}
	}
}
