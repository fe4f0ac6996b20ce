/*
 * Dialog that lists the missing part names supplied by the caller in a one-column table. The copy
 * menu item puts all names on the clipboard, one per line. The form disposes itself once it is
 * closed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Text;

using NntpApp.controls;
using NntpApp.util;

namespace NntpApp.forms
{
	public class SeriesMissingForm : Form
	{
		static XResource tx = new XResource("SeriesMissingForm");

		private List<String> missingParts;
		private System.Windows.Forms.Button buttonOK;

		private TableString list;
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem menuItemCopy;

		private System.ComponentModel.Container components = null;

		public SeriesMissingForm(List<String> missingParts)
		{
			InitializeComponent();

			this.Icon = ZalraDor.forms.ZalraDorForm.AppIcon;

			// The same list is given to the table and later read by the copy command.
			this.missingParts = missingParts;
			initList();

			Text = tx.Title;
			WinUtil.Translate(tx, label);
			WinUtil.Translate(tx, menuItemCopy, "Copy");
			buttonOK.Text = tx.OK;
			WinUtil.InitColors(this);
		}

		private void initList()
		{
			// The single column shows each string unchanged through _getText.
			Table<String>.Column mCol = list.AddColumn("message", "Message", 100);
			mCol.AddText(_getText);
			list.Items = missingParts;

			// init table order and column width
			list.Localize(tx);
			// Column order and width are restored from settings stored under the SeriesMissingForm
			// key.
			list.LoadConfig("SeriesMissingForm");
		}

		private String _getText(String item)
		{
			return item;
		}
		

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.list = new NntpApp.controls.TableString();
			this.label = new System.Windows.Forms.Label();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.menuItemCopy = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonOK.Location = new System.Drawing.Point(208, 188);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(72, 24);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "&OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// list
			// 
			this.list.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.list.BackColor = System.Drawing.SystemColors.Control;
			this.list.CanChangeSelection = true;
			this.list.HeaderHeight = 18;
			this.list.ItemHeight = 16;
			this.list.Location = new System.Drawing.Point(4, 32);
			this.list.Name = "list";
			this.list.ScrollBarAlwaysVisible = false;
			this.list.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.list.Size = new System.Drawing.Size(276, 152);
			this.list.TabIndex = 1;
			// 
			// label
			// 
			this.label.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label.Location = new System.Drawing.Point(4, 8);
			this.label.Name = "label";
			this.label.Size = new System.Drawing.Size(276, 23);
			this.label.TabIndex = 2;
			this.label.Text = "missing parts:";
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.menuItemCopy});
			this.contextMenu.RightToLeft = System.Windows.Forms.RightToLeft.No;
			// 
			// menuItemCopy
			// 
			this.menuItemCopy.Index = 0;
			this.menuItemCopy.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
			this.menuItemCopy.Text = "&Copy";
			this.menuItemCopy.Click += new System.EventHandler(this.menuItemCopy_Click);
			// 
			// SeriesMissingForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(286, 220);
			this.ContextMenu = this.contextMenu;
			this.Controls.Add(this.label);
			this.Controls.Add(this.list);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SeriesMissingForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Missing Parts";
			this.Closed += new System.EventHandler(this.SeriesMissingForm_Closed);
			this.Load += new System.EventHandler(this.SeriesMissingForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void SeriesMissingForm_Closed(object sender, EventArgs e)
		{
			// Because the form disposes itself on close, an instance cannot be shown again after
			// closing.
			Dispose(true);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void menuItemCopy_Click(object sender, EventArgs e)
		{
			WinUtil.SetClipboard(getMissingPartsList());
		}

		private String getMissingPartsList()
		{
			StringBuilder b = new StringBuilder();
			// Each name is followed by a newline, including the last. Example: ["a","b"] gives a,
			// newline, b, newline; an empty list gives an empty string.
			foreach (String s in missingParts)
			{
				b.Append(s);
				b.Append(Environment.NewLine);
			}
			return b.ToString();
		}

		private void SeriesMissingForm_Load(object sender, EventArgs e)
		{
			// The Graphics object is needed only for sizing the button and is released by the
			// using block.
			using (Graphics formGraf = CreateGraphics())
			{
				WinUtil.FixOKCancel(this, buttonOK, null);
				WinUtil.FixButtons(formGraf, buttonOK);
			}
		}
	}
}
