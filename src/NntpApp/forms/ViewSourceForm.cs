/*
 * A read-only, non-wrapping text viewer that displays the given text and closes when Escape is
 * pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.forms
{
	public partial class ViewSourceForm : System.Windows.Forms.Form
	{
		public ViewSourceForm(string text)
		{
			InitializeComponent();

			this.textBoxSource.Text = text;
			// Puts the caret at the start of the text with nothing selected.
			this.textBoxSource.Select(0,0);
			
			WinUtil.InitColors(this);
			this.Icon = WinUtil.MainWindow.GetIcon();
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		//escape -> close
		private void ViewHeaderForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// 27 is the Escape character.
			if(e.KeyChar==27)
			{
				Close();
			}
		}

		private void ViewSourceForm_Resize(object sender, System.EventArgs e)
		{
	
		}
	}
}
