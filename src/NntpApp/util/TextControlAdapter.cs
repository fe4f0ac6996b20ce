/*
 * Gives text boxes, combo boxes and SearchTextControl instances one interface for text, caret
 * position, selection, focus and an active check. The New overloads pick the matching nested
 * adapter, and each adapter forwards every member straight to the control it wraps. A control
 * counts as active only when it is both visible and enabled.
 */
using System.Windows.Forms;
using NntpApp.controls;

namespace NntpApp.util {
	public abstract class TextControlAdapter {
		public abstract string Text {
			get;
			set;
		}

		public abstract int SelectionStart {
			get;
			set;
		}

		public abstract bool IsActive { get; }

		public abstract void Select(int start, int length);

		public abstract void Focus();

		/// <summary>
		/// A private constructor means only the nested adapter classes can derive from this type,
		/// so New is the only way to get an instance.
		/// </summary>
		private TextControlAdapter() { }

		public static TextControlAdapter New(TextBox textbox) {
			return new AdapterTextBox(textbox);
		}

		public static TextControlAdapter New(ComboBox combobox) {
			return new AdapterComboBox(combobox);
		}

		public static TextControlAdapter New(SearchTextControl search) {
			return new AdapterSearchBox(search);
		}

		/// <summary>
		/// Keeps the wrapped control it was given; every member reads or changes that control
		/// directly.
		/// </summary>
		private class AdapterTextBox : TextControlAdapter {
			private TextBox textbox;

			public AdapterTextBox(TextBox textbox) {
				this.textbox = textbox;
			}

			public override string Text {
				get => textbox.Text;
				set => textbox.Text = value;
			}

			public override int SelectionStart {
				get => textbox.SelectionStart;
				set => textbox.SelectionStart = value;
			}

			public override bool IsActive => textbox.Visible && textbox.Enabled;

			public override void Select(int start, int length) {
				textbox.Select(start, length);
			}

			public override void Focus() {
				textbox.Focus();
			}
		}

		/// <summary>
		/// Same forwarding as the text box adapter, aimed at a SearchTextControl.
		/// </summary>
		private class AdapterSearchBox : TextControlAdapter {
			private SearchTextControl search;

			public AdapterSearchBox(SearchTextControl search) {
				this.search = search;
			}

			public override string Text {
				get => search.Text;
				set => search.Text = value;
			}

			public override int SelectionStart {
				get => search.SelectionStart;
				set => search.SelectionStart = value;
			}

			public override bool IsActive => search.Visible && search.Enabled;

			public override void Select(int start, int length) {
				search.Select(start, length);
			}

			public override void Focus() {
				search.Focus();
			}
		}

		/// <summary>
		/// Same forwarding, aimed at a ComboBox; the caret and selection apply to its editable
		/// text.
		/// </summary>
		private class AdapterComboBox : TextControlAdapter {
			private ComboBox combobox;

			public AdapterComboBox(ComboBox combobox) {
				this.combobox = combobox;
			}

			public override string Text {
				get => combobox.Text;
				set => combobox.Text = value;
			}

			public override int SelectionStart {
				get => combobox.SelectionStart;
				set => combobox.SelectionStart = value;
			}

			public override bool IsActive => combobox.Visible && combobox.Enabled;

			public override void Select(int start, int length) {
				combobox.Select(start, length);
			}

			public override void Focus() {
				combobox.Focus();
			}
		}
	}
}
