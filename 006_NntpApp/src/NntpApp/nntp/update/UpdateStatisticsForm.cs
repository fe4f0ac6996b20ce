/*
 * Fetches per-version update statistics from an RPC server and shows them in a table. The
 * constructor sets up three unsortable columns whose cells come from callbacks reading each
 * UpdateStat. On load, the form fetches the list, drops entries with counts below 20, and sets
 * each remaining entry's Percent to its share of their total. The result is handed to the table.
 * Closing the form, by button or otherwise, disposes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.nntp.server;
using System.ComponentModel;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.util.exception;
using NntpApp.nntp;
using NntpApp.forms;

namespace NntpApp.nntp.update
{
	public class  UpdateStatisticsForm : Form
	{
        private NntpApp.controls.TableUpdateStat vTable;
        private Button btOk;
        private Container components = null;

		public UpdateStatisticsForm()
		{
			InitializeComponent();
            Icon = ZalraDor.AppIcon;

            // The column callbacks read Percent, which is only filled in by OnLoad before the
            // items are assigned.
            Table<UpdateStat>.Column col = vTable.AddColumn("Version", "Version", 50);
            col.AddText(new Table<UpdateStat>.GetText(this.GetVersion));
            col.CanSort = false;

            col = vTable.AddColumn("Percent", "", 80);
            col.AddText(new Table<UpdateStat>.GetText(this.GetPercent));
            col.CanSort = false;

            col = vTable.AddColumn("Percent2", "", 100);
            col.AddTextStyle(new Table<UpdateStat>.GetTextStyle(this.GetProgress));
            col.CanSort = false;

            WinUtil.InitColors(this);
		}

        private string GetVersion(UpdateStat stat)
        {
            return stat.Version;
        }

        private string GetPercent(UpdateStat stat)
        {
            return stat.Percent + "%";
        }

        private string GetCount(UpdateStat stat)
        {
            return stat.Count.ToString();
        }

        /// <summary>
        /// The progress bar is set only from 2 percent upward, so an entry at 1 percent gets an
        /// empty style and shows no bar.
        /// </summary>
        private Table<UpdateStat>.TextStyle GetProgress(UpdateStat stat)
        {
            // Progress in Table-Zelle darstellen
            Table<UpdateStat>.TextStyle ts = new Table<UpdateStat>.TextStyle();
            if (stat.Percent >= 2)
	        {
                ts.Progress = stat.Percent;
	        }
            return ts;
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

		private void InitializeComponent()
		{
            this.vTable = new NntpApp.controls.TableUpdateStat();
            this.btOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // vTable
            // 
            this.vTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vTable.BackColor = System.Drawing.SystemColors.Control;
            this.vTable.CanChangeSelection = true;
            this.vTable.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.vTable.HeaderHeight = 18;
            this.vTable.ItemHeight = 16;
            this.vTable.Location = new System.Drawing.Point(4, 4);
            this.vTable.Name = "vTable";
            this.vTable.ScrollBarAlwaysVisible = false;
            this.vTable.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.vTable.Size = new System.Drawing.Size(408, 292);
            this.vTable.TabIndex = 0;
            // 
            // btOk
            // 
            this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btOk.Location = new System.Drawing.Point(336, 304);
            this.btOk.Name = "btOk";
            this.btOk.TabIndex = 1;
            this.btOk.Text = "schließen";
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // UpdateStatisticsForm
            // 
            this.AcceptButton = this.btOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btOk;
            this.ClientSize = new System.Drawing.Size(416, 338);
            this.Controls.Add(this.btOk);
            this.Controls.Add(this.vTable);
            this.MaximizeBox = false;
            this.Name = "UpdateStatisticsForm";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Updates für aktuelle Version";
            this.Load += new System.EventHandler(this.OnLoad);
            this.Closed += new System.EventHandler(this.OnClosed);
            this.ResumeLayout(false);

        }

        private void OnLoad(object sender, System.EventArgs e)
        {
            try
            {
                WinUtil.SetBusy(this, true);
                try
                {
                    // The using block disposes the client after the table has been filled, and
                    // also when an exception is thrown.
                    using (RpcClient client = new RpcClient(RpcClient.ServerType.zalraDorUpdates))
                    {
                        List<UpdateStat> stats = client.GetUpdateStat();

                        // Filtering comes before summing, so percentages are shares of the kept
                        // entries only, and rounding can make them sum to slightly more or less
                        // than 100.
                        stats = RemoveSmallCounts(stats, 20);
                        int total = 0;
                        foreach (UpdateStat stat in stats)
                        {
                            total = total + stat.Count;
                        }
                        // After filtering, the total is 0 only when no entries remain, so this
                        // clamp keeps the division defined in that case.
                        total = Math.Max(total, 1);
                        foreach (UpdateStat stat in stats)
                        {
                            // The cast to double avoids integer truncation. For counts 30 and 90
                            // the total is 120, giving 25 and 75. Math.Round rounds halves to even
                            // by default, so 12.5 becomes 12.
                            stat.Percent = (int)Math.Round(((double)stat.Count) * 100 / total);
                        }

                        vTable.Items = stats;
                        vTable.Refresh();
                    }
                }
                finally
                {
                    // The busy state is cleared here, before the outer catch shows any error
                    // dialog.
                    WinUtil.SetBusy(this, false);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a failed RPC call, shows the full exception text and then
                // closes the form.
                MessageBox.Show(this, ex.ToString());
                Close();
            }
        }

        /// <summary>
        /// Builds a new list and leaves the input unchanged; the minimum is inclusive.
        /// </summary>
        private List<UpdateStat> RemoveSmallCounts(List<UpdateStat> stats, int min)
        {
            List<UpdateStat> result = new List<UpdateStat>();
            foreach (UpdateStat stat in stats)
            {
                if (stat.Count >= min)
                {
                    result.Add(stat);
                }
            }
            return result;
        }

        #region "Events"
        /// <summary>
        /// Disposing on close means an instance cannot be shown again.
        /// </summary>
        private void OnClosed(object sender, System.EventArgs e)
        {
            Dispose();
        }
        private void btOk_Click(object sender, System.EventArgs e)
        {
            Close();
        }
		#endregion
	}
}
