/*
 * Dialog for choosing what happens after downloads finish: shut down, hibernate, standby or exit.
 * The constructor builds the controls, sets their texts from resources, fills the combo box with
 * four actions and selects the entry that matches the mode saved in AppConfig. Each change of
 * selection writes the matching mode back to AppConfig and saves it at once. OK and Cancel only
 * close the dialog, and their DialogResult tells the caller which one was pressed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms {
/// <summary>
/// Asks which action to take after downloads finish. ShutdownFinished enables the watch only when
/// this returns OK.
/// </summary>
public class ShutdownStartForm : Form {
	/// <summary>
	/// One resource set, shared by all instances, supplies the title, labels, button captions and
	/// the four action names.
	/// </summary>
	private static XResource resources = new XResource("Shutdown");

	private System.Windows.Forms.ComboBox comboBoxShutdownType;
	private System.Windows.Forms.Label label1;
	private System.Windows.Forms.Label label2;
	private PlaceholderButton buttonOK;
	private PlaceholderButton buttonCancel;

	/// <summary>
	///  Required designer variable.
	/// </summary>
	private System.ComponentModel.Container components = null;

	public ShutdownStartForm() {
		// This must run first, because the control fields used below stay null until it creates
		// them.
		InitializeComponent();
		Icon = WinUtil.MainWindow.GetIcon();

		Text = resources.Title;
		WinUtil.Translate(resources, new Control[] { label1, label2 });
		buttonOK.Text = resources.OK;
		buttonCancel.Text = resources.Cancel;

		// Adds resource entries action1 to action4. Their order must match the index mapping below
		// and in comboBoxShutdownType_SelectedIndexChanged.
		for (int i=1; i<5; i++) {
			comboBoxShutdownType.Items.Add(resources.TranslateAppName(resources["action" + i],false));
		}

		ShutdownMode sharingMode = AppConfig.Instance.GetShutdownMode();
		// 0 = Shutdown, 1 = Hibernate, 2 = Standby, and any other mode selects index 3 (Exit).
		if (sharingMode == ShutdownMode.Shutdown) {
			// This fires SelectedIndexChanged, because the handler is already attached, so the
			// current mode is saved again as the form opens.
			comboBoxShutdownType.SelectedIndex = 0;
		} else if (sharingMode == ShutdownMode.Hibernate) {
			comboBoxShutdownType.SelectedIndex = 1;
		} else if (sharingMode == ShutdownMode.Standby) {
			comboBoxShutdownType.SelectedIndex = 2;
		} else {
			comboBoxShutdownType.SelectedIndex = 3;
		}
		WinUtil.InitColors(this);
	}

	/// <summary>
	///  Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing) {
		if (disposing) {
			if (components != null) {
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		this.comboBoxShutdownType = new System.Windows.Forms.ComboBox();
		this.label1 = new System.Windows.Forms.Label();
		this.label2 = new System.Windows.Forms.Label();
		this.buttonOK = new NntpApp.controls.PlaceholderButton();
		this.buttonCancel = new NntpApp.controls.PlaceholderButton();
		this.SuspendLayout();
		// 
		// comboBoxShutdownType
		// 
		this.comboBoxShutdownType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.comboBoxShutdownType.ItemHeight = 13;
		this.comboBoxShutdownType.Location = new System.Drawing.Point(20, 96);
		this.comboBoxShutdownType.Name = "comboBoxShutdownType";
		this.comboBoxShutdownType.Size = new System.Drawing.Size(196, 21);
		this.comboBoxShutdownType.TabIndex = 0;
		this.comboBoxShutdownType.SelectedIndexChanged += new System.EventHandler(this.comboBoxShutdownType_SelectedIndexChanged);
		// 
		// label1
		// 
		this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
		this.label1.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.label1.Location = new System.Drawing.Point(20, 24);
		this.label1.Name = "label1";
		this.label1.Size = new System.Drawing.Size(356, 40);
		this.label1.TabIndex = 1;
		this.label1.Text = "Durch Aktivieren dieser Funktion wird Ihr PCs nach Beendigung der Downloads autom" +
	"atisch heruntergefahren.";
		// 
		// label2
		// 
		this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.label2.Location = new System.Drawing.Point(20, 76);
		this.label2.Name = "label2";
		this.label2.Size = new System.Drawing.Size(284, 16);
		this.label2.TabIndex = 2;
		this.label2.Text = "Nachdem die Downloads beendet sind:";
		this.label2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
		// 
		// buttonOK
		// 
		this.buttonOK.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
		this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
		this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.buttonOK.Location = new System.Drawing.Point(236, 128);
		this.buttonOK.Name = "buttonOK";
		this.buttonOK.Size = new System.Drawing.Size(76, 23);
		this.buttonOK.TabIndex = 3;
		this.buttonOK.Text = "OK";
		this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
		// 
		// buttonCancel
		// 
		this.buttonCancel.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
		this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
		this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.buttonCancel.Location = new System.Drawing.Point(316, 128);
		this.buttonCancel.Name = "buttonCancel";
		this.buttonCancel.TabIndex = 4;
		this.buttonCancel.Text = "Abbrechen";
		this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
		// 
		// ShutdownStartForm
		// 
		this.AcceptButton = this.buttonOK;
		this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
		this.CancelButton = this.buttonCancel;
		this.ClientSize = new System.Drawing.Size(402, 164);
		this.Controls.Add(this.buttonCancel);
		this.Controls.Add(this.buttonOK);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.label1);
		this.Controls.Add(this.comboBoxShutdownType);
		this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "ShutdownStartForm";
		this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
		this.Text = "Nach Download herunterfahren";
		this.Load += new System.EventHandler(this.ShutdownStartForm_Load);
		this.ResumeLayout(false);

	}

	private void ShutdownStartForm_Load(object sender, System.EventArgs e) {
		// The Graphics object is disposed only after both button adjustments have used it.
		using (Graphics graphics = CreateGraphics()) {
			WinUtil.FixOKCancel(this,buttonOK,buttonCancel);
			WinUtil.FixButtons(graphics, new Control[] { buttonOK, buttonCancel });
		}
	}

	/// <summary>
	/// The button's DialogResult of OK is set on the form before this handler runs, so ShowDialog
	/// still returns OK after Close.
	/// </summary>
	private void buttonOK_Click(object sender, EventArgs e) {
		Close();
	}

	private void buttonCancel_Click(object sender, EventArgs e) {
		Close();
	}

	/// <summary>
	/// Every change is saved at once, so the mode is kept even if the dialog is then cancelled.
	/// </summary>
	private void comboBoxShutdownType_SelectedIndexChanged(object sender, System.EventArgs e) {
		// Standby is the result for any index outside 0 to 3, such as -1.
		ShutdownMode sharingMode = ShutdownMode.Standby;
		if (comboBoxShutdownType.SelectedIndex == 0) {
			sharingMode = ShutdownMode.Shutdown;
		} else if (comboBoxShutdownType.SelectedIndex == 1) {
			sharingMode = ShutdownMode.Hibernate;
		} else if (comboBoxShutdownType.SelectedIndex == 2) {
			sharingMode = ShutdownMode.Standby;
		} else if (comboBoxShutdownType.SelectedIndex == 3) {
			sharingMode = ShutdownMode.Exit;
		}
		// Save follows every set, so each pick in the list reaches the stored configuration, not
		// just the last one.
		AppConfig.Instance.SetShutdownMode(sharingMode);
		AppConfig.Instance.Save();
	}
}
}
