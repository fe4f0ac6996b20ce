/*
 * Wraps one QueuePanel, anchored on all four sides at the control's own 584x328 size so it resizes
 * with the host, and reports itself as the TransferList configuration target through
 * IConfigTargetTab. WinUtil.InitColors runs only after InitializeComponent has created the child.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.config;
using NntpApp.util;

namespace NntpApp.forms {

public class TransferListPanel : UserControl, IConfigTargetTab
{
	private QueuePanel queuePanel1;

	private System.ComponentModel.Container components = null;

	public TransferListPanel()
	{
		InitializeComponent();
		WinUtil.InitColors(this);
	}

	/// Clean up any resources being used.
	protected override void Dispose( bool disposing )
	{
		if( disposing )
		{
			if(components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	#region Component Designer generated code
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	private void InitializeComponent()
	{
		this.queuePanel1 = new NntpApp.forms.QueuePanel();
		this.SuspendLayout();
		// 
		// queuePanel1
		// 
		this.queuePanel1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right);
		this.queuePanel1.BackColor = System.Drawing.SystemColors.Control;
		this.queuePanel1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
		this.queuePanel1.Location = new System.Drawing.Point(0, 0);
		this.queuePanel1.Name = "queuePanel1";
		this.queuePanel1.Size = new System.Drawing.Size(584, 328);
		this.queuePanel1.TabIndex = 0;
		// 
		// TransferListPanel
		// 
		this.Controls.Add(this.queuePanel1);
		this.Name = "TransferListPanel";
		this.Size = new System.Drawing.Size(584, 328);
		this.ResumeLayout(false);

	}
	#endregion

	public ConfigTarget GetConfigTarget()
	{
		return ConfigTarget.TransferList;
	}
}

}
