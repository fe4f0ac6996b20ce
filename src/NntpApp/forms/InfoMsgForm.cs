/*
 * Shows explanation dialogs built from paragraphs, plus a checkbox that remembers in the
 * configuration that a message was confirmed. A subclass adds its paragraphs with AddPara from
 * Init while the constructor runs, and the constructor then hands them to the layout control. The
 * static Show skips a confirmed key, builds the form through the delegate and sets its key. On
 * close, the checkbox state is saved under the prefixed key.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.util.layout;

namespace NntpApp.forms
{
	/// <summary>
	/// Base of the explanation dialogs: paragraphs of text and a confirmation checkbox whose state
	/// is kept in the configuration under a key, so that a confirmed message is not shown again
	/// unless asked for.
	/// </summary>
	public class InfoMsgForm : Form
	{
		/// <summary>
		/// Receives the isModal flag given to Show. The form it returns decides through its own
		/// isModal whether it is shown modally.
		/// </summary>
		public delegate InfoMsgForm CreateFormDlg(bool modal);

		#region variables
		private static readonly XResource res = new XResource("InfoMsgForm");
		/// <summary>
		/// Keys are stored as this prefix plus the caller's key, e.g. key "Limit" becomes
		/// "InfoMsgForm.Confirmed.Limit".
		/// </summary>
		private const string ConfigPrefix = "InfoMsgForm.Confirmed.";

		private readonly bool isModal;
		/// <summary>
		/// Set only by Show, after construction. A form shown another way keeps null, so OnClosed
		/// saves nothing.
		/// </summary>
		private string key;
		private readonly List<Element> paragraphs = new List<Element>();

		private LayoutControl layoutControl;
		private CheckBox checkBoxConfirm;
		private Button buttonOK;
		#endregion

		#region constructor
		protected InfoMsgForm(bool isModal, bool showConfirm, bool confirmChecked)
		{
			this.isModal = isModal;
			InitializeComponent();
			this.checkBoxConfirm.Visible = showConfirm;
			this.checkBoxConfirm.Checked = confirmChecked;
			WinUtil.Translate(res, checkBoxConfirm);
			this.buttonOK.Text = res.OK;
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
			Init();
			// Paragraphs reach the layout only here, so any that AddPara adds after Init returns
			// are never displayed.
			layoutControl.AddElements(paragraphs);
		}
		#endregion

		#region for subclasses
		/// <summary>
		/// Sets the title and adds the paragraphs.
		/// </summary>
		protected virtual void Init()
		{
		}

		protected void AddPara(string text)
		{
			// Every paragraph after the first is preceded by a line break and a 10-pixel gap. Two
			// calls give text, newline, space, text.
			if (paragraphs.Count > 0)
			{
				paragraphs.Add(new ElNewLine());
				paragraphs.Add(new ElVSpace(10));
			}
			paragraphs.Add(new ElText(Font, text));
		}
		#endregion

		#region show and confirm
		/// <summary>
		/// Shows the message made by create, unless it was confirmed before and showAlways is
		/// false. The checkbox state is stored under key when the dialog closes.
		/// </summary>
		public static void Show(string key, bool isModal, bool showAlways, IWin32Window owner, CreateFormDlg create)
		{
			if (!showAlways && IsConfirmed(key))
			{
				return;
			}
			InfoMsgForm form = create(isModal);
			form.key = key;
			if (form.isModal)
			{
				// Only the modal form is disposed here, once ShowDialog returns.
				using (form)
				{
					form.ShowDialog(owner);
				}
			}
			else
			{
				form.Show(owner);
			}
		}

		public static bool IsConfirmed(string key)
		{
			return AppConfig.Instance.GetBool(ConfigPrefix + key, false);
		}

		protected override void OnClosed(EventArgs e)
		{
			// A hidden checkbox leaves any stored confirmation unchanged.
			if (key != null && checkBoxConfirm.Visible)
			{
				AppConfig.Instance.SetBool(ConfigPrefix + key, checkBoxConfirm.Checked);
				AppConfig.Instance.Save();
			}
			base.OnClosed(e);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.layoutControl = new LayoutControl();
			this.checkBoxConfirm = new CheckBox();
			this.buttonOK = new Button();
			this.SuspendLayout();
			// layoutControl
			this.layoutControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.layoutControl.Location = new Point(10, 10);
			this.layoutControl.Name = "layoutControl";
			this.layoutControl.Size = new Size(460, 220);
			// checkBoxConfirm
			this.checkBoxConfirm.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.checkBoxConfirm.AutoSize = true;
			this.checkBoxConfirm.Location = new Point(10, 244);
			this.checkBoxConfirm.Name = "checkBoxConfirm";
			// buttonOK
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(395, 240);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// InfoMsgForm
			this.AcceptButton = this.buttonOK;
			this.ClientSize = new Size(480, 275);
			this.Controls.Add(this.layoutControl);
			this.Controls.Add(this.checkBoxConfirm);
			this.Controls.Add(this.buttonOK);
			this.MinimizeBox = false;
			this.Name = "InfoMsgForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
