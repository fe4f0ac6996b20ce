/*
 * Dialog for creating or editing one scheduled action from a time text box and an action
 * drop-down. The constructor fills the drop-down from SchedulerAction.Actions. When given an
 * existing action, it also preselects that action's entry and time and keeps its enabled flag.
 * Every edit reruns FormOK, which enables OK only when an action is chosen and ParseTime does not
 * return -1. OK stores a new SchedulerAction in the public Action field, which callers read after
 * the form closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.forms;

namespace NntpApp.nntp.scheduler {
	public class SchedulerEditForm : Form {
		/// <summary>
		/// Stays null on Cancel, or if the form is closed any way other than a valid OK.
		/// </summary>
		public SchedulerAction Action;
		private bool enabled;
		/// <summary>
		/// Previous text of the time box, compared by tim_TextChanged to tell typing forward from
		/// deleting.
		/// </summary>
		private string lastTime;

		private static XResource lang = new XResource("SchedulerEditForm");

		private ComboBox act;
		private TextBox tim;
		private Button bOK;
		private Button bCan;
		private Label l1;
		private Label l2;
		private Label l3;
		private Container components;

		public SchedulerEditForm(SchedulerAction action) {
			Action = null;
			lastTime = "";
			components = null;
			InitializeComponent();

			Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
			
			Text = lang["Title"];
			bOK.Text = lang.OK;
			bCan.Text = lang.Cancel;
			l1.Text = lang["Time"];
			l2.Text = lang["Action"];

			foreach (string act in SchedulerAction.Actions) {
				this.act.Items.Add(SchedulerAction.LocalizeAction(act));
			}

			if (action != null) {
				// editing
				for (int n = 0; n < SchedulerAction.Actions.Length; n++) {
					// If no entry matches, nothing is selected and OK stays disabled.
					if (SchedulerAction.Actions[n] == action.Action) {
						this.act.SelectedIndex = n;
					}
				}
				tim.Text = SchedulerUtil.FormatTime(action.Time);
				enabled = action.Enabled;
			}
			else {
				// inserting
				enabled = true;
			}

			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.tim = new System.Windows.Forms.TextBox();
			this.act = new System.Windows.Forms.ComboBox();
			this.bOK = new System.Windows.Forms.Button();
			this.bCan = new System.Windows.Forms.Button();
			this.l1 = new System.Windows.Forms.Label();
			this.l2 = new System.Windows.Forms.Label();
			this.l3 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// tim
			// 
			this.tim.Location = new System.Drawing.Point(64, 20);
			this.tim.MaxLength = 5;
			this.tim.Name = "tim";
			this.tim.Size = new System.Drawing.Size(48, 20);
			this.tim.TabIndex = 0;
			this.tim.Text = "";
			this.tim.TextChanged += new System.EventHandler(this.tim_TextChanged);
			// 
			// act
			// 
			this.act.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.act.Location = new System.Drawing.Point(64, 52);
			this.act.MaxDropDownItems = 12;
			this.act.Name = "act";
			this.act.Size = new System.Drawing.Size(280, 21);
			this.act.TabIndex = 1;
			this.act.SelectedIndexChanged += new System.EventHandler(this.act_SelectedIndexChanged);
			// 
			// bOK
			// 
			this.bOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.bOK.Enabled = false;
			this.bOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bOK.Location = new System.Drawing.Point(188, 96);
			this.bOK.Name = "bOK";
			this.bOK.TabIndex = 2;
			this.bOK.Text = "OK";
			this.bOK.Click += new System.EventHandler(this.bOK_Click);
			// 
			// bCan
			// 
			this.bCan.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.bCan.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.bCan.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.bCan.Location = new System.Drawing.Point(268, 96);
			this.bCan.Name = "bCan";
			this.bCan.TabIndex = 3;
			this.bCan.Text = "Cancel";
			this.bCan.Click += new System.EventHandler(this.bCan_Click);
			// 
			// l1
			// 
			this.l1.Location = new System.Drawing.Point(20, 20);
			this.l1.Name = "l1";
			this.l1.Size = new System.Drawing.Size(40, 23);
			this.l1.TabIndex = 4;
			this.l1.Text = "Time";
			this.l1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// l2
			// 
			this.l2.Location = new System.Drawing.Point(20, 52);
			this.l2.Name = "l2";
			this.l2.Size = new System.Drawing.Size(48, 23);
			this.l2.TabIndex = 5;
			this.l2.Text = "Action";
			this.l2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// l3
			// 
			this.l3.Location = new System.Drawing.Point(136, 20);
			this.l3.Name = "l3";
			this.l3.Size = new System.Drawing.Size(72, 24);
			this.l3.TabIndex = 6;
			this.l3.Text = "<hh:mm>";
			this.l3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// SchedulerEditForm
			// 
			this.AcceptButton = this.bOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.bCan;
			this.ClientSize = new System.Drawing.Size(354, 128);
			this.Controls.Add(this.l3);
			this.Controls.Add(this.bCan);
			this.Controls.Add(this.bOK);
			this.Controls.Add(this.act);
			this.Controls.Add(this.tim);
			this.Controls.Add(this.l2);
			this.Controls.Add(this.l1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SchedulerEditForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Scheduler Editor";
			this.Load += new System.EventHandler(this.SchedulerEditForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void bCan_Click(object sender, EventArgs e) {
			Action = null;
			Close();
		}

		private void bOK_Click(object sender, EventArgs e) {
			if (FormOK()) {
				Action = new SchedulerAction();
				Action.Time = SchedulerUtil.ParseTime(tim.Text);
				// SelectedIndex indexes Actions directly because the constructor added the items
				// in the same order.
				Action.Action = SchedulerAction.Actions[act.SelectedIndex];
				Action.Enabled = enabled;
				Close();
			}
		}

		private void SchedulerEditForm_Load(object sender, EventArgs e) {
			using (Graphics g = CreateGraphics()) {
				WinUtil.FixOKCancel(this, bOK, bCan);
				WinUtil.FixButtons(g, bOK, bCan);

				WinUtil.FixLayout(g, l1);
				WinUtil.FixLayout(g, l2);

				// Inputs start 8 pixels right of the wider label, after both labels are resized.
				int x = Math.Max(l1.Right, l2.Right) + 8;

				tim.Left = x;
				act.Left = x;

				l3.Left = tim.Right + 8;

				WinUtil.AlignRight(act, bCan.Right);
			}
		}

		private void tim_TextChanged(object sender, EventArgs e) {
			string tim = this.tim.Text;
			
			// Typing "1" then "2" (lastTime "1") turns the text into "12:" with the caret at the
			// end.
			if (tim.Length == 2
				&& char.IsDigit(tim, 0)
				&& char.IsDigit(tim, 1)
				&& lastTime.Length == 1) {
				tim += ":";
				this.tim.Text = tim;
				this.tim.Select(tim.Length, 0);
			}
			
			// Backspacing "12:3" to "12:" also drops the colon, giving "12". The nested event does
			// not re-add it, because lastTime is then 4 characters long, not 1.
			if (tim.EndsWith(":") && lastTime.Length > tim.Length) {
				tim = tim.Substring(0, tim.Length - 1);
				this.tim.Text = tim;
				this.tim.Select(tim.Length, 0);
			}

			if (tim.EndsWith("h")) {
				tim += "m";
				this.tim.Text = tim;
				// Selects the trailing "hm" so the next keystroke replaces both letters.
				this.tim.Select(tim.Length - 2, 2);
			}

			lastTime = tim;
			FormCheck();
		}

		private void act_SelectedIndexChanged(object sender, EventArgs e) {
			FormCheck();
		}
		
		private void FormCheck() {
			bOK.Enabled = FormOK();
		}
		
		private bool FormOK() {
			if (act.SelectedIndex < 0) {
				return false;
			}
			int time = SchedulerUtil.ParseTime(tim.Text);
			if (time == -1) {
				return false;
			}
			return true;
		}
	}
}
