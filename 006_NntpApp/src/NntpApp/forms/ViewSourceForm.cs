/*
 * Shows the text passed to the constructor in a read-only, multiline, non-wrapping text box with
 * both scroll bars, and closes the window when Escape is pressed.
 */
namespace NntpApp.forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Zusammenfassung für ViewSourceForm.
	/// </summary>
	public class ViewSourceForm : Form
	{		
		private TextBox textBox1;
		private IContainer components = null;

		public ViewSourceForm(string text)
		{
			//
			// Erforderlich für die Windows Form-Designerunterstützung
			//
			InitializeComponent();
			textBox1.Text = text;
			// Puts the caret at the start with nothing selected, so the new text is not shown
			// highlighted when the form opens.
			textBox1.Select(0, 0);

			util.WinUtil.InitColors(this);
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ViewSourceForm));
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// textBox1
			// 
			this.textBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox1.Location = new System.Drawing.Point(0, 0);
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox1.Size = new System.Drawing.Size(624, 344);
			this.textBox1.TabIndex = 0;
			this.textBox1.Text = "";
			this.textBox1.WordWrap = false;
			// 
			// ViewSourceForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(624, 342);
			this.Controls.Add(this.textBox1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.Name = "ViewSourceForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Quelltext";
			this.Resize += new System.EventHandler(this.ViewSourceForm_Resize);
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ViewSourceForm_KeyPress);
			this.ResumeLayout(false);

		}
		#endregion

		private void ViewSourceForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// 27 is the Escape character, so Escape closes the form; other keys do nothing here.
			if (e.KeyChar == 27)
			{
				this.Close();
			}
		}

		private void ViewSourceForm_Resize(object sender, System.EventArgs e)
		{
		
		}
	}
}
