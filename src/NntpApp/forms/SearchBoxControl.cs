/*
 * A user control that fills its category drop-down with an "all" entry, followed by the names of
 * the subscribed list's filtered categories. A search starts on a button click or on Enter in the
 * text box. Search trims the text and does nothing on empty input. Otherwise it opens a search tab
 * through AppCommandsWindows and passes it the text and the category, with null standing for all.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// A search line for the group list: a newsgroup category (or all), the search text and a
	/// button. Searching opens a search tab that looks for threads with that text in that
	/// category.
	/// </summary>
	public class SearchBoxControl : UserControl
	{
		#region variables
		private static readonly XResource res = new XResource("SearchBoxControl");

		private XFrameControl xFrameControl;
		private ComboBox comboBoxCategory;
		private TextBox textBoxSearch;
		private Button searchButton;
		#endregion

		#region constructor
		public SearchBoxControl()
		{
			InitializeComponent();
			WinUtil.Translate(res, searchButton);
			FillCategories();
		}
		#endregion

		#region methods
		/// <summary>
		/// The first entry stands for all categories.
		/// </summary>
		private void FillCategories()
		{
			comboBoxCategory.Items.Clear();
			comboBoxCategory.Items.Add(res["allCategories"]);
			foreach (NewsgroupList.Category category in NewsgroupList.Subscribed.CategoriesFiltered)
			{
				comboBoxCategory.Items.Add(category.Name);
			}
			comboBoxCategory.SelectedIndex = 0;
		}

		private void Search()
		{
			string text = textBoxSearch.Text.Trim();
			if (text.Length == 0)
			{
				return;
			}
			// Index 0 is the "all" entry that FillCategories adds first, so it maps to null. Any
			// other index passes that category's name; for example, index 2 gives the second
			// category.
			string category = comboBoxCategory.SelectedIndex > 0 ? (string)comboBoxCategory.SelectedItem : null;
			SearchForm tab = AppCommandsWindows.Instance.OpenSearchTab() as SearchForm;
			if (tab != null)
			{
				tab.SetSearchThread(text, category);
			}
		}

		private void searchButton_Click(object sender, EventArgs e)
		{
			Search();
		}

		private void textBoxSearch_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				// Suppressing the key press keeps Enter from being passed on to the single-line
				// text box.
				e.SuppressKeyPress = true;
				Search();
			}
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.xFrameControl = new XFrameControl();
			this.comboBoxCategory = new ComboBox();
			this.textBoxSearch = new TextBox();
			this.searchButton = new Button();
			this.xFrameControl.SuspendLayout();
			this.SuspendLayout();
			// comboBoxCategory
			this.comboBoxCategory.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBoxCategory.Location = new Point(10, 12);
			this.comboBoxCategory.Name = "comboBoxCategory";
			this.comboBoxCategory.Size = new Size(70, 21);
			// textBoxSearch
			this.textBoxSearch.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxSearch.Location = new Point(88, 12);
			this.textBoxSearch.Multiline = false;
			this.textBoxSearch.Name = "textBoxSearch";
			this.textBoxSearch.Size = new Size(80, 20);
			this.textBoxSearch.KeyDown += new KeyEventHandler(this.textBoxSearch_KeyDown);
			// searchButton
			this.searchButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.searchButton.Location = new Point(174, 11);
			this.searchButton.Name = "searchButton";
			this.searchButton.Size = new Size(56, 23);
			this.searchButton.Click += new EventHandler(this.searchButton_Click);
			// xFrameControl
			this.xFrameControl.Controls.Add(this.comboBoxCategory);
			this.xFrameControl.Controls.Add(this.textBoxSearch);
			this.xFrameControl.Controls.Add(this.searchButton);
			this.xFrameControl.Dock = DockStyle.Fill;
			this.xFrameControl.Name = "xFrameControl";
			// SearchBoxControl
			this.Controls.Add(this.xFrameControl);
			this.Name = "SearchBoxControl";
			this.Size = new Size(240, 46);
			this.xFrameControl.ResumeLayout(false);
			this.xFrameControl.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
