/*
 * Shows a modal dialog for one nickname where the user picks a whole number of days (0 to 200) and
 * a comment of up to 250 characters. The constructor builds the controls, then fills in the window
 * texts from the resource lookup and applies colors. On Load the OK and Cancel buttons are
 * adjusted. A caller checks DialogResult and then reads the public Days and Comment fields.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.forms;

namespace NntpApp.nntp.server
{
	public class ChatBanForm : Form
	{
		/// <summary>
		/// Static, so a single resource lookup serves every instance of the dialog.
		/// </summary>
		private static XResource res = new XResource("NntpApp.nntp.server.res.ChatBanForm_");

		private System.Windows.Forms.Button ok;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.Label commentLabel;
		private System.Windows.Forms.NumericUpDown daysNud;
		private System.Windows.Forms.TextBox comment;
		private System.Windows.Forms.Label daysLabel;
		private System.Windows.Forms.Label nicknameLabel;
		private System.Windows.Forms.Label nickname;
		private System.ComponentModel.Container components = null;

		public ChatBanForm(string nickname)
		{
			InitializeComponent();

			// nickname
			this.nickname.Text = nickname;

			// form
			this.DialogResult = DialogResult.Cancel;
			this.Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
			this.Text = res.Title;
			WinUtil.Translate(res, 
								commentLabel,
								daysLabel,
								nicknameLabel);
			cancel.Text = res.Cancel;
			ok.Text = res.OK;
			WinUtil.InitColors(this);
		}

		// dialog
		//
		// props
		public int Days = 0;
		/// <summary>
		/// Days and Comment are set only when OK is pressed; after Cancel they stay 0 and null.
		/// </summary>
		public string Comment = null;
		//
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null) { components.Dispose(); }
			}
			base.Dispose(disposing);
		}
		//
		private void InitializeComponent()
		{
			this.ok = new System.Windows.Forms.Button();
			this.cancel = new System.Windows.Forms.Button();
			this.commentLabel = new System.Windows.Forms.Label();
			this.daysNud = new System.Windows.Forms.NumericUpDown();
			this.comment = new System.Windows.Forms.TextBox();
			this.daysLabel = new System.Windows.Forms.Label();
			this.nicknameLabel = new System.Windows.Forms.Label();
			this.nickname = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.daysNud)).BeginInit();
			this.SuspendLayout();
			// 
			// ok
			// 
			this.ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ok.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.ok.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.ok.Location = new System.Drawing.Point(246, 134);
			this.ok.Name = "ok";
			this.ok.Size = new System.Drawing.Size(75, 23);
			this.ok.TabIndex = 0;
			this.ok.Text = "ok";
			this.ok.Click += new System.EventHandler(this.ok_Clicked);
			// 
			// cancel
			// 
			this.cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cancel.Location = new System.Drawing.Point(326, 134);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(75, 23);
			this.cancel.TabIndex = 1;
			this.cancel.Text = "cancel";
			this.cancel.Click += new System.EventHandler(this.cancel_Clicked);
			// 
			// commentLabel
			// 
			this.commentLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.commentLabel.Location = new System.Drawing.Point(20, 84);
			this.commentLabel.Name = "commentLabel";
			this.commentLabel.Size = new System.Drawing.Size(104, 23);
			this.commentLabel.TabIndex = 2;
			this.commentLabel.Text = "comment:";
			// 
			// daysNud
			// 
			this.daysNud.Location = new System.Drawing.Point(132, 52);
			this.daysNud.Maximum = new System.Decimal(new int[] {
																 200,
																 0,
																 0,
																 0});
			this.daysNud.Name = "daysNud";
			this.daysNud.Size = new System.Drawing.Size(40, 20);
			this.daysNud.TabIndex = 3;
			this.daysNud.ValueChanged += new System.EventHandler(this.days_ValueChanged);
			// 
			// comment
			// 
			this.comment.Location = new System.Drawing.Point(132, 84);
			this.comment.MaxLength = 250;
			this.comment.Multiline = true;
			this.comment.Name = "comment";
			this.comment.Size = new System.Drawing.Size(268, 40);
			this.comment.TabIndex = 4;
			this.comment.TextChanged += new System.EventHandler(this.comment_TextChanged);
			// 
			// daysLabel
			// 
			this.daysLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.daysLabel.Location = new System.Drawing.Point(20, 52);
			this.daysLabel.Name = "daysLabel";
			this.daysLabel.Size = new System.Drawing.Size(100, 23);
			this.daysLabel.TabIndex = 5;
			this.daysLabel.Text = "days:";
			// 
			// nicknameLabel
			// 
			this.nicknameLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.nicknameLabel.Location = new System.Drawing.Point(20, 20);
			this.nicknameLabel.Name = "nicknameLabel";
			this.nicknameLabel.Size = new System.Drawing.Size(104, 28);
			this.nicknameLabel.TabIndex = 6;
			this.nicknameLabel.Text = " ";
			// 
			// nickname
			// 
			this.nickname.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.nickname.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.nickname.Location = new System.Drawing.Point(132, 20);
			this.nickname.Name = "nickname";
			this.nickname.Size = new System.Drawing.Size(280, 23);
			this.nickname.TabIndex = 7;
			// 
			// BanForm_
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(414, 164);
			this.Controls.Add(this.nickname);
			this.Controls.Add(this.nicknameLabel);
			this.Controls.Add(this.daysLabel);
			this.Controls.Add(this.comment);
			this.Controls.Add(this.daysNud);
			this.Controls.Add(this.commentLabel);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.ok);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BanForm_";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ban";
			this.Activated += new System.EventHandler(this.rform_Activated);
			this.Load += new System.EventHandler(this.rform_Load);
			((System.ComponentModel.ISupportInitialize)(this.daysNud)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}		
		//
		// UI events
		//
		private void cancel_Clicked(System.Object sender, System.EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}
		//
		private void ok_Clicked(System.Object sender, System.EventArgs e)
		{
			// DialogResult is set before Close, so ShowDialog returns OK with Days and Comment
			// already filled in.
			DialogResult = DialogResult.OK;
			// The up-down allows 0 to 200 whole days; its text is read, as Mono's up-down keeps
			// Value until typed text is validated, so 0 is the fallback if parsing fails.
			this.Days    = StringUtil.ToInt(daysNud.Text, 0);
			// With an empty box this gives an empty string, not null, so a null Comment means the
			// dialog was cancelled.
			this.Comment = comment.Text;
			Close();
		}
		//
		private void rform_Activated(object sender, System.EventArgs e)
		{
			// Focus goes to the days field each time the dialog is activated, not only on first
			// show.
			daysNud.Focus();
		}
		//
		private void comment_TextChanged(object sender, System.EventArgs e)
		{
			handleChange();
		}
		//
		void handleChange()
		{
			// Any edit to days or comment re-enables OK; nothing here ever disables it, so this
			// only matters if other code does.
			this.ok.Enabled = true;
		}
		//
		private void days_ValueChanged(object sender, System.EventArgs e)
		{
			handleChange();
		}
		// 
		private void rform_Load(object sender, System.EventArgs e)
		{
			// The Graphics object is needed only by FixButtons, and using disposes it as soon as
			// Load finishes.
			using(Graphics g = this.CreateGraphics())
			{
				WinUtil.FixOKCancel(this, ok, cancel);
				WinUtil.FixButtons(g, ok, cancel);
			}
		}
	}
}
