/*
 * Shows a newsgroup's name as a bold title above a content panel, and passes opening, tab
 * selection and bookmark requests on to that panel. Until Open runs, the title is blank and
 * GetNewsgroup returns null.
 */
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.controls;
using NntpApp.util;
using System.Windows.Forms;
using NntpApp.bookmark;

namespace NntpApp.forms
{
	public class NewsgroupTab : NewsgroupTabBase
	{
		private Newsgroup newsgroup;
		private System.ComponentModel.IContainer components = null;
		private Label label1;
		private GroupContentSwitchPanel groupCountPanel;
		
		public NewsgroupTab()
		{
			InitializeComponent();
			newsgroup = null;
			// Clears the placeholder text set in InitializeComponent, so a tab that has not been
			// opened shows no title.
			label1.Text = "";
			
			WinUtil.InitColors(this);
		}
		
		/// <summary>
		/// Forwards tab activation so the content panel can move focus into its table.
		/// </summary>
		public override void TabSelected()
		{
			groupCountPanel.TabSelected();
		}
		
		public override Bookmark GetBookmark()
		{
			// The bookmark comes entirely from the content panel; this tab adds nothing of its
			// own.
			return groupCountPanel.GetBookmark();
		}
		
		public override void Open( Newsgroup group )
		{
			// Stores the group both in this class's own field and in the inherited one.
			this.newsgroup = this.group = group;
			// A null group clears the title but is still passed on to the content panel.
			this.label1.Text = group == null ? "" : group.Name;
			
			this.groupCountPanel.Open( group );
		}
		
		public Newsgroup GetNewsgroup()
		{
			return newsgroup;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form erzeugter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.groupCountPanel = new NntpApp.forms.GroupContentSwitchPanel();
			this.SuspendLayout();
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font( "Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.label1.Location = new System.Drawing.Point( 11, 11 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 35, 16 );
			this.label1.TabIndex = 2;
			this.label1.Text = "test";
			this.label1.UseMnemonic = false;
			this.groupCountPanel.Anchor = System.Windows.Forms.AnchorStyles.Bottom|(System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right));
			this.groupCountPanel.BackColor = System.Drawing.SystemColors.Control;
			this.groupCountPanel.Location = new System.Drawing.Point( 11, 36 );
			this.groupCountPanel.Name = "groupCountPanel";
			this.groupCountPanel.Size = new System.Drawing.Size( 969, 486 );
			this.groupCountPanel.TabIndex = 0;
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.groupCountPanel );
			this.Name = "NewsgroupTab";
			this.Size = new System.Drawing.Size( 994, 533 );
			this.ResumeLayout( false );
			this.PerformLayout();
		}
		#endregion
	}
}
