/*
 * Hosts a transfer queue panel that stretches with the control through anchoring on all four
 * sides. Through IConfigTargetTab it identifies itself as the Transfers configuration target.
 */
namespace ZalraDor.forms
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using NntpApp.util;
	using NntpApp.nntp;
	using NntpApp.nntp.config;

	/// <summary>Summary description for TransferListPanel</summary>
	public class TransferListPanel : UserControl, IConfigTargetTab
	{
		/// <summary>Queue of transfers.</summary>
		private NntpApp.forms.QueuePanel queue;

		/// <summary>Container.</summary>
		private System.ComponentModel.Container components;

		/// <summary>Initialize.</summary>
		public TransferListPanel()
		{
			// required for winforms designer
			this.components = null;
			// components stays null, so Dispose releases nothing beyond what the base class
			// handles.
			this.InitializeComponent();

			// colors
			WinUtil.InitColors(this);
		}
		

		/// <summary>Dispose.</summary>
		/// <param name="disposing">true if disposing.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null) this.components.Dispose();
			}

			// base
			base.Dispose(disposing);
		}

		/// <summary>Initialize Components</summary>
		private void InitializeComponent()
		{
			this.queue = new NntpApp.forms.QueuePanel();
			this.SuspendLayout();
			// 
			// queue
			// 
			this.queue.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.queue.BackColor = System.Drawing.SystemColors.Control;
			this.queue.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.queue.Location = new System.Drawing.Point(0, 0);
			this.queue.Name = "queue";
			this.queue.Size = new System.Drawing.Size(584, 328);
			this.queue.TabIndex = 0;
			// 
			// TransferListPanel
			// 
			this.Controls.Add(this.queue);
			this.Name = "TransferListPanel";
			this.Size = new System.Drawing.Size(584, 328);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Always answers Transfers, which is the configuration target this tab stands for.
		/// </summary>
		public ConfigTarget GetConfigTarget()
		{
			return ConfigTarget.Transfers;
		}
	}
}
