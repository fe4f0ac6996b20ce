/*
 * Shows a live table of the configured news servers with their enabled state, first address,
 * weight shares, speed, downloaded bytes and connection counts. A System.Timers.Timer fires every
 * 200 ms on the UI thread. Each tick takes one snapshot of the server list, rebuilds the per-group
 * weight sums and the byte total, then hands the list to the table and refreshes it, so every
 * column callback reads sums from that same snapshot. The buttons, the double-click and the
 * pipelining check box only call NewsServerList or Settings, and the next tick shows the result. A
 * small helper class pairs display text with a ReleaseType for combo boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using System.Timers;
using NntpApp.util;
using Timer = System.Timers.Timer;

namespace NntpApp.admin
{
	public class ProviderInfoForm : Form
	{
		/// <summary>
		/// Rows are NewsServer objects, and the whole Items list is replaced on each timer tick.
		/// </summary>
		private TableNewsServer table;
		private CheckBox checkBoxPipelining;
		private System.Windows.Forms.Label labelInfo;
		private PlaceholderButton buttonReload;
		/// <summary>
		/// Created already enabled in InitializeComponent, so ticks start as soon as the form
		/// exists. It is stopped and disposed in Dispose.
		/// </summary>
		private System.Timers.Timer timer;
		/// <summary>
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// These sums are written only by timer_Elapsed and read by the Percent column callbacks
		/// during the refresh that follows it. They are kept per group because percentages are
		/// shares within a group.
		/// </summary>
		private int sumWeightNormal = 0;
		private int sumWeightFlat = 0;
		private int sumWeightUpload = 0;
		private int sumWeightSpeedNormal = 0;
		private int sumWeightSpeedFlat = 0;
		private int sumWeightSpeedUpload = 0;
		/// <summary>
		/// Total downloaded bytes over every server in the last snapshot, whatever its group. It is
		/// the divisor for the Downloaded column.
		/// </summary>
		private long sumBytes = 0;
		private PlaceholderButton buttonResetDL;
		/// <summary>
		/// InitializeComponent must run before InitTable, because it is what creates the table that
		/// InitTable configures.
		/// </summary>
		public ProviderInfoForm()
		{
			//
			// Erforderlich für Windows Form-Designer-Unterstützung
			//
			InitializeComponent();

			InitTable();

			Icon = WinUtil.MainWindow.GetIcon();
			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Each column is tied to one callback that the table calls per row, and no column can be
		/// moved or sorted. GetText callbacks receive an object, so they cast it to NewsServer,
		/// while GetTextStyle callbacks receive the NewsServer directly.
		/// </summary>
		private void InitTable()
		{
			TableNewsServer.Column col;

			col = table.AddColumn("enable", "Enabled", 50);
			col.AddText(new TableNewsServer.GetText(colEnable));
			col.CanMove = false;
			col.CanSort = false;

			col = table.AddColumn("name", "Name", 120);
			col.AddTextStyle(new TableNewsServer.GetTextStyle(colName));
			col.CanMove = false;
			col.CanSort = false;

			col = table.AddColumn("address", "Address", 120);
			col.AddText(new TableNewsServer.GetText(colAddress));
			col.CanMove = false;
			col.CanSort = false;

			col = table.AddColumn("port", "Port", 40);
			col.AddText(new TableNewsServer.GetText(colPort));
			col.CanMove = false;
			col.CanSort = false;

			col = table.AddColumn("ssl", "SSL", 50);
			col.AddText(new TableNewsServer.GetText(colSSL));
			col.CanMove = false;
			col.CanSort = false;
			
			col = table.AddColumn("percent", "Percent", 70);
			col.AddText(new TableNewsServer.GetText(colPercent));
			col.CanMove = false;
			col.CanSort = false;

			col = table.AddColumn("percent2", "Percent *", 70);
			col.AddText(new TableNewsServer.GetText(colPercent2));
			col.CanMove = false;
			col.CanSort = false;

			col = table.AddColumn("speed", "Speed", 70);
			col.AddText(new TableNewsServer.GetText(colSpeed));
			col.CanMove = false;
			col.CanSort = false;

			col = table.AddColumn("bytes", "Downloaded", 70);
			col.AddTextStyle(new TableNewsServer.GetTextStyle(colBytes));
			col.CanMove = false;
			col.CanSort = false;

			col = table.AddColumn("connections", "Connections", 80);
			col.AddText(new TableNewsServer.GetText(colConnections));
			col.CanMove = false;
			col.CanSort = false;

			// Called after every column is added.
			table.LoadConfig("ProviderInfoForm_2");			
		}

		XTextStyle colName(NewsServer server)
		{
			// Disabled takes precedence over upload, and upload over flatrate; enabled normal
			// servers keep the default color.
			XTextStyle text = new XTextStyle(server.Name);
			if(!NewsServerList.Instance.IsEnabled(server.ID))
				text.Color = XColor.DarkGray;
			else if(server.UploadServer)
				text.Color = XColor.Blue;
			else if(server.Flatrate)
				text.Color = XColor.DarkRed;

			return text; 
		}

		/// <summary>
		/// The enabled flag comes from NewsServerList by server ID, not from the NewsServer object
		/// itself.
		/// </summary>
		string colEnable(object obj)
		{
			return NewsServerList.Instance.IsEnabled(((NewsServer)obj).ID) ? "Yes" : "No";
		}

		/// <summary>
		/// Only the first address is shown; a server without addresses shows "-".
		/// </summary>
		string colAddress(NewsServer server)
		{
			List<NewsServerAddress> addrs = server.Addresses;
			if(addrs.Count == 0)
				return "-";

			return addrs[0].Host;
		}

		/// <summary>
		/// Follows the same rule as colAddress: only the first address counts, and "-" is shown
		/// when there is none.
		/// </summary>
		string colPort(object obj)
		{
			NewsServer server = (NewsServer)obj;
			List<NewsServerAddress> addrs = server.Addresses;
			if(addrs.Count == 0)
				return "-";
			return addrs[0].Port.ToString();
		}

		string colSSL(object obj)
		{
			NewsServer server = (NewsServer)obj;
			List<NewsServerAddress> addrs = server.Addresses;

			// A server without any address also shows "No".
			if(addrs.Count > 0 && addrs[0].SSL)
				return "SSL";
			return "No";
		}
		
		/// <summary>
		/// Upload is tested before flatrate here, just as in timer_Elapsed, so a server flagged as
		/// both is divided by the upload sum. The two orders must stay the same, or the shares will
		/// not add up within a group.
		/// </summary>
		string colPercent(object obj)
		{
			NewsServer server = (NewsServer)obj;

			long sum;
			if(server.UploadServer)
				sum = sumWeightUpload;
			else if(server.Flatrate)
				sum = sumWeightFlat;
			else
				sum = sumWeightNormal;

			// This is the share within the server's own group (upload, flatrate or normal), not
			// across all servers. With normal weights 30 and 10 the rows show 75% and 25%; an
			// empty or zero-weight group shows 0%.
			int percent = sum <= 0 ? 0 : (int)(server.Weight * 100 / sum);
			return percent + "%";
		}

		string colPercent2(object obj)
		{
			NewsServer server = (NewsServer)obj;

			long sum;
			if(server.UploadServer)
				sum = sumWeightSpeedUpload;
			else if(server.Flatrate)
				sum = sumWeightSpeedFlat;
			else
				sum = sumWeightSpeedNormal;

			// Same grouping as colPercent, but over WeightSpeed.
			int percent = sum <= 0 ? 0 : (int)(server.WeightSpeed * 100 / sum);
			return percent + "%"; 
		}
		string colSpeed(object obj)
		{
			NewsServer server = (NewsServer)obj;
			// Per-server speed, looked up by ID on every refresh.
			double speedF = NewsServerList.Instance.GetSpeed(server.ID);
			// Dividing by 125 is the same as ×8/1000, which turns a byte rate into kilobits. For
			// example, 250000 becomes 2000 kbit/s.
			return Math.Round(speedF / 125).ToString() + " kbit/s"; 
		}

		XTextStyle colBytes(NewsServer server)
		{
			long bytes = NewsServerList.Instance.GetDownloadedBytes(server.ID);
			XTextStyle ret = NntpUtil.FormatSizeStyle(bytes);
			ret.Align = -1;

			// The row's bytes are read again after sumBytes was taken, so a row can exceed the
			// sum; the cap keeps it at 100%. For example, 300 of 1200 bytes gives 25%.
			int percent = (int)Math.Round(sumBytes <= 0 ? 0d : bytes * 100 / sumBytes);
			percent = Math.Min(100, percent);

			ret.Text = percent + "%  (" + ret.Text + ")";
			return ret; 
		}

		string colConnections(object obj)
		{
			NewsServer server = (NewsServer)obj;
			// Shown as active over all connections, for example "2 / 5".
			var stats = NntpConnectionPool.Instance.GetStatistics(server);
			return stats.ActiveConnections + " / " + stats.AllConnections;
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Stopping the timer here means no more Elapsed callbacks are marshalled onto a form
			// that has been disposed.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				if(timer != null)
				{
					timer.Stop();
					timer.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Vom Windows Form-Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung.
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			this.table = new NntpApp.controls.TableNewsServer();
			this.checkBoxPipelining = new System.Windows.Forms.CheckBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.buttonReload = new NntpApp.controls.PlaceholderButton();
			this.timer = new System.Timers.Timer();
			this.buttonResetDL = new NntpApp.controls.PlaceholderButton();
			((System.ComponentModel.ISupportInitialize)(this.timer)).BeginInit();
			this.SuspendLayout();
			// 
			// table
			// 
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(8, 8);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.table.Size = new System.Drawing.Size(856, 272);
			this.table.TabIndex = 0;
			this.table.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.NewsServer>.ClickItemHandler(this.table_DoubleClickItem);
			// 
			// checkBoxPipelining
			// 
			this.checkBoxPipelining.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkBoxPipelining.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxPipelining.Location = new System.Drawing.Point(216, 288);
			this.checkBoxPipelining.Name = "checkBoxPipelining";
			this.checkBoxPipelining.Size = new System.Drawing.Size(120, 24);
			this.checkBoxPipelining.TabIndex = 1;
			this.checkBoxPipelining.Text = "Enable pipelining";
			this.checkBoxPipelining.CheckedChanged += new System.EventHandler(this.checkBoxPipelining_CheckedChanged);
			// 
			// labelInfo
			// 
			this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.labelInfo.Location = new System.Drawing.Point(352, 288);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(504, 23);
			this.labelInfo.TabIndex = 2;
			this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonReload
			// 
			this.buttonReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonReload.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonReload.Location = new System.Drawing.Point(8, 288);
			this.buttonReload.Name = "buttonReload";
			this.buttonReload.Size = new System.Drawing.Size(80, 23);
			this.buttonReload.TabIndex = 3;
			this.buttonReload.Text = "Reload List";
			this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
			// 
			// timer
			// 
			this.timer.Enabled = true;
			this.timer.Interval = 200;
			this.timer.SynchronizingObject = this;
			this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_Elapsed);
			// 
			// buttonResetDL
			// 
			this.buttonResetDL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonResetDL.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonResetDL.Location = new System.Drawing.Point(96, 288);
			this.buttonResetDL.Name = "buttonResetDL";
			this.buttonResetDL.Size = new System.Drawing.Size(104, 23);
			this.buttonResetDL.TabIndex = 4;
			this.buttonResetDL.Text = "Reset Downloaded";
			this.buttonResetDL.Click += new System.EventHandler(this.buttonResetDL_Click);
			// 
			// ProviderInfoForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(872, 326);
			this.Controls.Add(this.buttonResetDL);
			this.Controls.Add(this.buttonReload);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.checkBoxPipelining);
			this.Controls.Add(this.table);
			this.Name = "ProviderInfoForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Providers";
			this.Load += new System.EventHandler(this.ProviderInfoForm_Load);
			this.Closed += new System.EventHandler(this.ProviderInfoForm_Closed);
			((System.ComponentModel.ISupportInitialize)(this.timer)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Closing the form disposes it, and that stops the timer.
		/// </summary>
		private void ProviderInfoForm_Closed(object sender, System.EventArgs e)
		{
			Dispose();
		}

		private void ProviderInfoForm_Load(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Runs on the UI thread because the timer's SynchronizingObject is this form, every 200
		/// ms. The sums must be rebuilt before table.Refresh, since the Percent, Percent * and
		/// Downloaded columns divide by them.
		/// </summary>
		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			// This one list instance feeds both the sums below and table.Items, so the rows and
			// the divisors always match.
			List<NewsServer> list = NewsServerList.Instance.GetListNoWait();

			// Reset on every tick so that servers gone from the list no longer count.
			sumWeightNormal = 0;
			sumWeightFlat   = 0;
			sumWeightUpload = 0;
			sumWeightSpeedNormal = 0;
			sumWeightSpeedFlat   = 0;
			sumWeightSpeedUpload = 0;
			sumBytes = 0;
			// The group test uses the same precedence as colPercent and colPercent2: upload first,
			// then flatrate, then normal.
			foreach(NewsServer server in list)
			{
				if(server.UploadServer)
				{
					sumWeightUpload += server.Weight;
					sumWeightSpeedUpload += server.WeightSpeed;
				}
				else if(server.Flatrate)
				{
					sumWeightFlat += server.Weight;
					sumWeightSpeedFlat += server.WeightSpeed;
				}
				else
				{
					sumWeightNormal += server.Weight;
					sumWeightSpeedNormal += server.WeightSpeed;
				}
				
				// Bytes are added up for every server, whatever its group, so the Downloaded
				// percentages share one total across all rows.
				sumBytes += NewsServerList.Instance.GetDownloadedBytes(server.ID);
			}

			table.Items = list;
			table.Refresh();

			NewsServerList nsl = NewsServerList.Instance;

			// The factor is shown as a rounded percent, so a value of 0.85 displays as "85%".
			labelInfo.Text = "Speedparam: " + Math.Round(nsl.AdjustSpeedParam * 100) + "%";
			// Setting Checked here raises CheckedChanged only when the value differs, and that
			// handler writes the same value back to Settings.
			checkBoxPipelining.Checked = Settings.EnablePipelining;
		}

		private void buttonReload_Click(object sender, System.EventArgs e)
		{
			// The reloaded list appears on the next timer tick, because that tick reads the list
			// again.
			NewsServerList.Instance.ForceReload();
		}
		private void checkBoxPipelining_CheckedChanged(object sender, System.EventArgs e)
		{
			Settings.EnablePipelining = checkBoxPipelining.Checked;
		}

		private void buttonResetDL_Click(object sender, System.EventArgs e)
		{
			// The new counts appear on the next timer tick, when sumBytes and every row are read
			// again.
			NewsServerList.Instance.ResetDownloaded();
		}

		private void table_DoubleClickItem(NewsServer server, int index, string column)
		{
			// Flips the stored state; the table shows it on the next timer tick.
			NewsServerList.Instance.SetEnabled(server.ID, !NewsServerList.Instance.IsEnabled(server.ID));
		}
	}

	/// <summary>
	/// Pairs a ReleaseType with its display text. The three static instances are the only ones
	/// FromReleaseType returns, and since Equals is not overridden, comparisons by reference match
	/// those shared instances.
	/// </summary>
	public class ReleaseTypeComboItem
	{
		public static readonly ReleaseTypeComboItem
			Internal = new ReleaseTypeComboItem("Internal", NntpApp.nntp.update.ReleaseType.Internal),
			Beta     = new ReleaseTypeComboItem("Beta",     NntpApp.nntp.update.ReleaseType.Beta),
			Official = new ReleaseTypeComboItem("Official", NntpApp.nntp.update.ReleaseType.Official);

		string text;
		/// <summary>
		/// A public field, read by callers to get the chosen release type back.
		/// </summary>
		public NntpApp.nntp.update.ReleaseType Num;
		public ReleaseTypeComboItem(string text, NntpApp.nntp.update.ReleaseType num)
        {
			this.text = text;
			this.Num = num;
		}

		/// <summary>
		/// The combo box displays this text.
		/// </summary>
		public override string ToString()
		{
			return text;
		}

		/// <summary>
		/// Values not listed fall back to Internal.
		/// </summary>
		public static ReleaseTypeComboItem FromReleaseType(NntpApp.nntp.update.ReleaseType num)
		{
			if(num == NntpApp.nntp.update.ReleaseType.Internal)
				return Internal;
			if(num == NntpApp.nntp.update.ReleaseType.Beta)
				return Beta;
			if(num == NntpApp.nntp.update.ReleaseType.Official)
				return Official;

			return Internal;
		}
	}
}
