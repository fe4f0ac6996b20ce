/*
 * Dialog for choosing the shutdown mode: the combo box lists four translated entries and
 * preselects the one matching the stored mode. Every selection change maps the index back to a
 * mode and saves the configuration at once. OK and Cancel therefore both only close the form, and
 * Cancel does not undo a change.
 */
using NntpApp.nntp;
using NntpApp.util;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace NntpApp.forms
{
	public class ShutdownStartForm : Form
	{
		private static XResource Resource;

		private ComboBox ModeComboBox;

		private Label LabelMsg;

		private Label LabelMsg2;

		private Button ButtonOk;

		private Button ButtonCancel;

		private System.ComponentModel.Container components;

		public ShutdownStartForm()
		{
			components = null;
			InitializeComponent();
			base.Icon = ZalraDor.AppIcon;
			base.Text = Resource.Title;
			WinUtil.Translate(Resource, LabelMsg, LabelMsg2);
			ButtonOk.Text = Resource.OK;
			ButtonCancel.Text = Resource.Cancel;
			// Keys are built from a fixed prefix plus 1 to 4, so entry order must match the index
			// mapping in the switch below and in ModeComboBox_SelectedIndexChanged.
			for (int i = 1; i <= 4; i++)
			{
				ModeComboBox.Items.Add(Resource.TranslateAppName(Resource[App.L("ഌ后儐䙒匔䘖୘৚൜办") + i], false));
			}
			ShutdownMode shutdownMode = AppConfig.Instance.GetShutdownMode();
			// The index starts at -1, so setting it here raises SelectedIndexChanged, which writes
			// and saves the same mode as soon as the form is built.
			switch (shutdownMode)
			{
			case ShutdownMode.Shutdown:
				ModeComboBox.SelectedIndex = 0;
				break;
			case ShutdownMode.Hibernate:
				ModeComboBox.SelectedIndex = 1;
				break;
			case ShutdownMode.SuspendStateMem:
				ModeComboBox.SelectedIndex = 2;
				break;
			// Any other stored mode, Logoff included, selects the fourth entry.
			default:
				ModeComboBox.SelectedIndex = 3;
				break;
			}
			WinUtil.InitColors(this);
		}

		static ShutdownStartForm()
		{
			Resource = new XResource(App.L("ഄ倎优估儢歞崠ଞ剜"));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ModeComboBox = new ComboBox();
			LabelMsg = new Label();
			LabelMsg2 = new Label();
			ButtonOk = new Button();
			ButtonCancel = new Button();
			SuspendLayout();
			ModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			ModeComboBox.ItemHeight = 13;
			ModeComboBox.Location = new Point(20, 96);
			ModeComboBox.Name = App.L("ഖ倎优估儢歞崠଒劂");
			ModeComboBox.Size = new Size(196, 21);
			ModeComboBox.TabIndex = 0;
			ModeComboBox.SelectedIndexChanged += new EventHandler(this.ModeComboBox_SelectedIndexChanged);
			LabelMsg.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			LabelMsg.FlatStyle = FlatStyle.System;
			LabelMsg.ImeMode = ImeMode.NoControl;
			LabelMsg.Location = new Point(20, 24);
			LabelMsg.Name = App.L("愔倎优估儮歠崪ଞ剜ᙜ川");
			LabelMsg.Size = new Size(356, 40);
			LabelMsg.TabIndex = 1;
			LabelMsg.Text = App.L("愎倎优估儮歠崪ଞ剜ᙜ川塜㢞洠儢愐伒倔娖㌘ꤚԜ䱞䭠㜢");
			LabelMsg2.ImeMode = ImeMode.NoControl;
			LabelMsg2.Location = new Point(20, 76);
			LabelMsg2.Name = App.L("愺倎哲䕐儂欄崆ଈ劌");
			LabelMsg2.Size = new Size(284, 16);
			LabelMsg2.TabIndex = 2;
			LabelMsg2.Text = App.L("愼倎哲䕐儊欌崆");
			LabelMsg2.TextAlign = ContentAlignment.BottomLeft;
			ButtonOk.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			ButtonOk.DialogResult = DialogResult.OK;
			ButtonOk.FlatStyle = FlatStyle.System;
			ButtonOk.ImeMode = ImeMode.NoControl;
			ButtonOk.Location = new Point(236, 128);
			ButtonOk.Name = App.L("愴倎哲䕐儊欌✆଒劂");
			ButtonOk.Size = new Size(76, 23);
			ButtonOk.TabIndex = 3;
			ButtonOk.Text = App.L("愶倎哲䥐偖䔘୚労਌౞");
			ButtonOk.Click += new EventHandler(this.ButtonOk_Click);
			ButtonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			ButtonCancel.DialogResult = DialogResult.Cancel;
			ButtonCancel.FlatStyle = FlatStyle.System;
			ButtonCancel.ImeMode = ImeMode.NoControl;
			ButtonCancel.Location = new Point(316, 128);
			ButtonCancel.Name = App.L("愰倎哲䕐倖䜘୚労਌౞ᕠ傂戄");
			ButtonCancel.TabIndex = 4;
			ButtonCancel.Text = App.L("愲倎哲䱐儖単或");
			ButtonCancel.Click += new EventHandler(this.ButtonCancel_Click);
			AcceptButton = ButtonOk;
			base.AutoScaleBaseSize = new Size(5, 13);
			CancelButton = ButtonCancel;
			base.ClientSize = new Size(402, 164);
			base.Controls.Add(ButtonCancel);
			base.Controls.Add(ButtonOk);
			base.Controls.Add(LabelMsg2);
			base.Controls.Add(LabelMsg);
			base.Controls.Add(ModeComboBox);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = App.L("愸倎哲䥐儼ࡴᴶ㙸䕺計౾劀ᙂ");
			base.StartPosition = FormStartPosition.CenterScreen;
			base.Text = App.L("愕倎优瘞଺熼▾ᡀ部ൂ卄ᕆ");
			base.Load += new EventHandler(this.ShutdownStartForm_Load);
			ResumeLayout(false);
		}

		private void ShutdownStartForm_Load(object sender, EventArgs e)
		{
			using (Graphics gfx = CreateGraphics())
			{
				WinUtil.FixOKCancel(this, ButtonOk, ButtonCancel);
				WinUtil.FixButtons(gfx, new Button[2]
				{
					ButtonOk,
					ButtonCancel
				});
			}
		}

		/// <summary>
		/// The choice was already saved when the selection changed, so closing is enough.
		/// </summary>
		private void ButtonOk_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void ButtonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void ModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// This default is kept only when no entry is selected (index -1).
			ShutdownMode shutdownMode = ShutdownMode.SuspendStateMem;
			if (ModeComboBox.SelectedIndex == 0)
			{
				shutdownMode = ShutdownMode.Shutdown;
			}
			else if (ModeComboBox.SelectedIndex == 1)
			{
				shutdownMode = ShutdownMode.Hibernate;
			}
			else if (ModeComboBox.SelectedIndex == 2)
			{
				shutdownMode = ShutdownMode.SuspendStateMem;
			}
			else if (ModeComboBox.SelectedIndex == 3)
			{
				shutdownMode = ShutdownMode.Logoff;
			}
			AppConfig.Instance.SetShutdownMode(shutdownMode);
			AppConfig.Instance.Save();
		}
	}
}
