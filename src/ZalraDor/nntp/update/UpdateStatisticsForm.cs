/*
 * Shows update statistics fetched over RPC, one row per version, with each version's share of the
 * total and its count drawn with a progress bar. On load it fetches the list, drops rarely used
 * entries, computes percentages from the remaining counts and hands the list to the table. Closing
 * the form disposes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp.server;

namespace ZalraDor.nntp.update {
    public class UpdateStatisticsForm : Form {

        TableUpdateStat mTable;
        Button mButtonClose;
        System.ComponentModel.Container components = null;

        public UpdateStatisticsForm() {

            // This call is required by the Windows Form Designer.
            InitializeComponent();
            Icon = WinUtil.MainWindow.GetIcon();
      
            // All three columns are unsortable, and the third draws its cell through ProgressStyle
            // instead of plain text.
            Table<UpdateStat>.Column col = mTable.AddColumn("version", "Version:", 50);
            col.AddText(StatusText);
            col.CanSort = false;
            
            col = mTable.AddColumn("percent", "", 80);
            col.AddText(PercentText);
            col.CanSort = false;
            
            col = mTable.AddColumn("count", "", 100);
            col.AddTextStyle(ProgressStyle);
            col.CanSort = false;

            WinUtil.InitColors(this);
        }

        string StatusText(UpdateStat a) {
            return a.Version;
        }

        string PercentText(UpdateStat a) {
            return a.Percent + " %";
        }

        string CountText(UpdateStat a) {
            return a.Count.ToString();
        }

        Table<UpdateStat>.TextStyle ProgressStyle(UpdateStat a) {
            Table<UpdateStat>.TextStyle s = new Table<UpdateStat>.TextStyle();
            s.Text = CountText(a);
            // Shares under 2 percent leave Progress unset, so only the count text is filled in.
            if (a.Percent >= 2) {
                s.Progress = a.Percent;
            }
            return s;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.mTable = new NntpApp.controls.TableUpdateStat();
			this.mButtonClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// mTable
			// 
			this.mTable.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.mTable.BackColor = System.Drawing.SystemColors.Control;
			this.mTable.CanChangeSelection = true;
			this.mTable.Font = new System.Drawing.Font("Verdana", 8.25F);
			this.mTable.HeaderHeight = 18;
			this.mTable.ItemHeight = 16;
			this.mTable.Location = new System.Drawing.Point(4, 4);
			this.mTable.Name = "mTable";
			this.mTable.ScrollBarAlwaysVisible = false;
			this.mTable.SelectionMode = System.Windows.Forms.SelectionMode.None;
			this.mTable.Size = new System.Drawing.Size(408, 292);
			this.mTable.TabIndex = 0;
			// 
			// mButtonClose
			// 
			this.mButtonClose.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.mButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mButtonClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mButtonClose.Location = new System.Drawing.Point(336, 304);
			this.mButtonClose.Name = "mButtonClose";
			this.mButtonClose.TabIndex = 1;
			this.mButtonClose.Text = "Close";
			this.mButtonClose.Click += new System.EventHandler(ButtonClose_Click);
			// 
			// UpdateStatisticsForm
			// 
			this.AcceptButton = this.mButtonClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.mButtonClose;
			this.ClientSize = new System.Drawing.Size(416, 338);
			this.Controls.Add(this.mButtonClose);
			this.Controls.Add(this.mTable);
			this.MaximizeBox = false;
			this.Name = "UpdateStatisticsForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Update Statistics";
			this.Load += new System.EventHandler(UpdateStatisticsForm_Load);
			this.Closed += new System.EventHandler(UpdateStatisticsForm_Closed);
			this.ResumeLayout(false);

		}
		#endregion

        void UpdateStatisticsForm_Load(Object sender, EventArgs args) {
            try {
                WinUtil.SetBusy(this, true);
                try {
                    using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Cockpit)) {
                        List<UpdateStat> stats = rpc.GetUpdateStat();
                        // Entries with a Count under 20 are removed before summing, so percentages
                        // are shares of the kept entries only.
                        stats = Prefilter(stats, 20);
                        int sum = 0;
                        foreach (UpdateStat stat in stats)
                            sum += stat.Count;
                        // Clamping to 1 avoids dividing by zero when nothing survives the filter.
                        sum = Math.Max(sum, 1);
                        // Example: counts 30 and 90 give a sum of 120, so the percents are 25 and
                        // 75. Because each value is rounded, the percents may not add up to
                        // exactly 100.
                        foreach (UpdateStat stat in stats)
                            stat.Percent = (int)Math.Round(stat.Count * 100d / sum);

                        mTable.Items = stats;
                        mTable.Refresh();
                    }
                } finally {
                    // Busy state is cleared even when the RPC call throws. The outer catch then
                    // shows the exception text and closes the form.
                    WinUtil.SetBusy(this, false);
                }

            } catch (Exception ex) {
                MessageBox.Show(this, ex.ToString());
                Close();
            }
        }

        /// <summary>
        /// Returns a new list that keeps the original order.
        /// </summary>
        List<UpdateStat> Prefilter(List<UpdateStat> stats, int minUsage) {
            List<UpdateStat> l = new List<UpdateStat>();
            foreach (UpdateStat stat in stats) {
                if (stat.Count >= minUsage)
                    l.Add(stat);
            }
            return l;
        }

        void UpdateStatisticsForm_Closed(Object sender, EventArgs args) {
            Dispose();
        }

        void ButtonClose_Click(Object sender, EventArgs args) {
            Close();
        }
    }
}
