/*
 * Base control for one search page inside a search tab. The host passes itself to Init and its
 * close routine to SetCloseCommand, and Close runs that routine. The virtual search commands and
 * search-text methods do nothing here until a derived panel overrides them.
 */
using NntpApp.util;
using NntpApp.nntp;
using System;
using System.Windows.Forms;
using System.Threading;

namespace NntpApp.forms
{
	public class SearchPanel : UserControl
	{
		private static XResource tx = new XResource("SearchPanel");
		private ThreadStart closeCommand = null;
		private Control myParent = null;

		public SearchPanel()
		{
		}

		public void Init(Control myParent)
		{
			this.myParent = myParent;
		}

		public virtual void CmdStartSearch()
		{
		}

		public virtual void CmdSelected()
		{
		}

		public virtual String GetSearchText()
		{
			return "";
		}

		public virtual void SetSearchText(String text)
		{
		}

		public void SetCloseCommand(ThreadStart onClose)
		{
			closeCommand = onClose;
		}

		private void setTitle(String s)
		{
			ZalraDor.Instance.SetTabTitle(myParent, s);
		}

		public void SetSearch(String search)
		{
			setTitle(tx["Search"] + " (" + search);
		}

		/// <summary>
		/// Returns the host only when Init was given a SearchForm; for any other host, or before
		/// Init runs, it returns null.
		/// </summary>
		protected SearchForm GetSearchForm()
		{
			if (myParent is SearchForm)
			{
				return (SearchForm) myParent;
			}
			return null;
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// SearchPanel
			// 
			this.Name = "SearchPanel";
			this.Size = new System.Drawing.Size(539, 412);
			this.ResumeLayout(false);

		}
		#endregion

		public void Close()
		{
			if (closeCommand != null)
			{
				closeCommand();
			}
		}
	}
}
