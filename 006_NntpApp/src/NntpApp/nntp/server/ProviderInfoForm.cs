/*
 * A Windows Forms window that shows live statistics for every news server and lets the user toggle
 * servers, force a reload, reset download counters and switch pipelining. A 200 ms timer takes a
 * snapshot of the server list, sums weights, speeds and downloaded bytes into fields, then hands
 * the list to the table and repaints it. The column callbacks registered in InitTable read those
 * sums while the table paints, so each tick must fill the sums before it refreshes the table.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Timers;

using NntpApp.controls;
using NntpApp.util;
using NntpApp.forms;
using NntpApp.nntp;

namespace NntpApp.nntp.server
{
	public class ProviderInfoForm : System.Windows.Forms.Form
	{
		private TableNewsServer tableTest;
		private CheckBox checkSSL;
		private Label labelInfo;
		private Button buttonReset;

		private System.Timers.Timer timer;
		private System.ComponentModel.Container components = null;

		public ProviderInfoForm()
		{
			//
			// Required for Windows Form Designer support
			//
			components = null;

			InitializeComponent();
			// The table control is created in InitializeComponent, so columns can only be added
			// after that call.
			InitTable();

			this.Icon = ZalraDor.Instance.Icon;
			WinUtil.InitColors( this );
		}

		private void InitTable()
		{
			// Every column is fixed in place and unsortable; each has a callback that renders one
			// NewsServer as text or styled text. LoadConfig runs last so saved layout applies to
			// columns that already exist.
			Table<NewsServer>.Column colEnabled = tableTest.AddColumn( "Enabled", "Enabled", 50 );
			colEnabled.AddText( new Table<NewsServer>.GetText( GetEnabledText ) );
			colEnabled.CanMove = false;
			colEnabled.CanSort = false;

			Table<NewsServer>.Column colName = tableTest.AddColumn( "Name", "Name", 120 );
			colName.AddTextStyle( new Table<NewsServer>.GetTextStyle( GetNameStyle ) );
			colName.CanMove = false;
			colName.CanSort = false;

			Table<NewsServer>.Column colHost = tableTest.AddColumn( "Host", "Host", 120 );
			colHost.AddText( new Table<NewsServer>.GetText(GetHostText ) );
			colHost.CanMove = false;
			colHost.CanSort = false;

			Table<NewsServer>.Column colPort = tableTest.AddColumn( "Port", "Port", 40 );
			colPort.AddText( new Table<NewsServer>.GetText(GetPortText ) );
			colPort.CanMove = false;
			colPort.CanSort = false;

			Table<NewsServer>.Column colSSL = tableTest.AddColumn( "SSL", "SSL", 50 );
			colSSL.AddText( new Table<NewsServer>.GetText( GetSslText ) );
			colSSL.CanMove = false;
			colSSL.CanSort = false;

			Table<NewsServer>.Column colWeight = tableTest.AddColumn( "Weight", "Weight", 70 );
			colWeight.AddText( new Table<NewsServer>.GetText(GetWeightText ) );
			colWeight.CanMove = false;
			colWeight.CanSort = false;

			Table<NewsServer>.Column colCurrSpeed = tableTest.AddColumn( "Speed", "Speed", 70 );
			colCurrSpeed.AddText( new Table<NewsServer>.GetText( GetSpeedText ) );
			colCurrSpeed.CanMove = false;
			colCurrSpeed.CanSort = false;

			Table<NewsServer>.Column colSpeed = tableTest.AddColumn( "Avg. Speed", "Avg. Speed", 70 );
			colSpeed.AddText( new Table<NewsServer>.GetText(GetAvgSpeedText ) );
			colSpeed.CanMove = false;
			colSpeed.CanSort = false;

			Table<NewsServer>.Column colDownloaded = tableTest.AddColumn( "Downd.", "Downloaded", 70 );
			colDownloaded.AddTextStyle( new Table<NewsServer>.GetTextStyle( GetDownloadedStyle ) );
			colDownloaded.CanMove = false;
			colDownloaded.CanSort = false;

			Table<NewsServer>.Column colProgress = tableTest.AddColumn( "Con. Progress", "Connection Progress", 80 );
			colProgress.AddText( new Table<NewsServer>.GetText( GetProgressText ) );
			colProgress.CanMove = false;
			colProgress.CanSort = false;

			tableTest.LoadConfig( "provider_info" );

		}

		/// <summary>
		/// Disabled wins over every other state: a disabled upload server is gray, not blue. Upload
		/// is checked before flatrate, so a server that is both shows blue.
		/// </summary>
		private XTextStyle GetNameStyle( NewsServer n )
		{
			XTextStyle r = new XTextStyle( n.Name );

			if ( !NewsServerList.Instance.IsEnabled(n.ID) )
			{
				r.Color = XColor.DarkGray;
			}
			else if ( n.UploadServer )
				r.Color = XColor.Blue;
			else if ( n.Flatrate )
				r.Color = XColor.DarkRed;
			
			return r;
		}

		private string GetEnabledText( object n )
		{
			return NewsServerList.Instance.IsEnabled( ((NewsServer)n).ID ) ? "X" : "";
		}

		/// <summary>
		/// Only the first address of a server is shown; host, port and SSL columns all read index
		/// 0.
		/// </summary>
		private string GetHostText( object nn )
		{
			NewsServer n = (NewsServer)nn;
			List<NewsServerAddress> adrList = n.Addresses;
			
			if ( adrList.Count == 0 )
				return "(no address)";

			return adrList[0].Host;
		}

		private string GetPortText( object nn )
		{
			NewsServer n = (NewsServer)nn;
			List<NewsServerAddress> adrList = n.Addresses;
			
			if ( adrList.Count == 0 )
				return "(no address)";

			return adrList[0].Port.ToString();
		}

		private string GetSslText( object nn )
		{
			NewsServer n = (NewsServer)nn;
			List<NewsServerAddress> adrList = n.Addresses;

			return ( adrList.Count > 0 && adrList[0].SSL ) ? "+" : "";
		}

		/// <summary>
		/// Per-tick totals, rebuilt by timer_Elapsed and read by the column callbacks below; each
		/// server falls into exactly one group, upload before flatrate before normal.
		/// </summary>
		int weightSumNormal = 0;
		int weightSumFlatrate = 0;

		int weightSumUpload = 0;
		int speedSumNormal = 0;
		int speedSumFlatrate = 0;
		int speedSumUpload = 0;
		long downloadedSum = 0;

		/// <summary>
		/// Share of this server's weight within its own group. Example: normal servers weighted 30
		/// and 10 give a sum of 40, so the first shows 75 %. An empty or zero sum shows 0 %.
		/// </summary>
		private string GetWeightText( object a )
		{
			NewsServer n = (NewsServer)a;
			long div;
			if ( n.UploadServer )
				div = weightSumUpload;
			else if ( n.Flatrate )
				div = weightSumFlatrate;
			else
				div = weightSumNormal;

			int val = (int)((div <= 0) ? 0 : ((double)n.Weight*100 / div));
			return val.ToString() + " %";
		}

		/// <summary>
		/// Same group-relative share as GetWeightText, but over WeightSpeed.
		/// </summary>
		private string GetAvgSpeedText( object a )
		{
			NewsServer n = (NewsServer)a;
			long div;
			if ( n.UploadServer )
				div = speedSumUpload;
			else if ( n.Flatrate )
				div = speedSumFlatrate;
			else
				div = speedSumNormal;

			int val = (int)((div <= 0) ? 0 : ((double)n.WeightSpeed*100 / div));
			return val.ToString() + " %";
		}

		private string GetSpeedText( object a )
		{
			double s = NewsServerList.Instance.GetSpeed(((NewsServer)a).ID);
			// Example: a speed value of 2500 gives 2500 / 125 = 20, shown as 20 KB/s.
			return Math.Round( s / 125.0 ) + " KB/s";
		}

		private XTextStyle GetDownloadedStyle( NewsServer n )
		{
			long downloaded = NewsServerList.Instance.GetDownloadedBytes( n.ID );

			XTextStyle ts = NntpUtil.FormatSizeStyle( downloaded );
			// The percentage goes on the first line and the formatted size on the second.
			ts.Align = -1;

			// The product and division run in long arithmetic before the cast, so the percentage
			// is truncated: 1 byte of 3 gives 33. It is capped at 100 because the bytes read here
			// can be newer than the sum from the last tick.
			int procDownd = (int)Math.Round(((downloadedSum<=0) ? 0 : (double)(downloaded*100/downloadedSum)));
			procDownd = Math.Min( 100, procDownd );
			ts.Text = procDownd + " %\r\n" + ts.Text;

			return ts;
		}

		private string GetProgressText( object a )
		{
			NewsServer n = (NewsServer)a;
			NntpConnectionPool.Statistics stat = NntpConnectionPool.Instance.GetStatistics( n );
			// Shown as active over all connections, for example 2 / 8.
			return stat.ActiveConnections + " / " + stat.AllConnections;
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}

			base.Dispose( disposing );
		}

		private Button buttonResetDownloaded;

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableTest = new NntpApp.controls.TableNewsServer();
			this.checkSSL = new System.Windows.Forms.CheckBox();
			this.labelInfo = new System.Windows.Forms.Label();
			this.buttonReset = new System.Windows.Forms.Button();
			this.timer = new System.Timers.Timer();
			this.buttonResetDownloaded = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.timer)).BeginInit();
			this.SuspendLayout();
			// 
			// tableTest
			// 
			this.tableTest.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tableTest.BackColor = System.Drawing.SystemColors.Control;
			this.tableTest.CanChangeSelection = true;
			this.tableTest.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.NewsServer>.ClickItemHandler(this.tableTest_DoubleClickItem);
			this.tableTest.Font = new System.Drawing.Font("Arial", 8.25F);
			this.tableTest.HeaderHeight = 18;
			this.tableTest.ItemHeight = 16;
			this.tableTest.Location = new System.Drawing.Point(8, 8);
			this.tableTest.Name = "tableTest";
			this.tableTest.ScrollBarAlwaysVisible = false;
			this.tableTest.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.tableTest.Size = new System.Drawing.Size(856, 272);
			this.tableTest.TabIndex = 0;
			// 
			// checkSSL
			// 
			this.checkSSL.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.checkSSL.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkSSL.Location = new System.Drawing.Point(216, 288);
			this.checkSSL.Name = "checkSSL";
			this.checkSSL.Size = new System.Drawing.Size(120, 24);
			this.checkSSL.TabIndex = 1;
			this.checkSSL.Text = "Enable pipelining (broken)";
			this.checkSSL.CheckedChanged += new System.EventHandler(this.checkSSL_CheckedChanged);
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
			// buttonReset
			// 
			this.buttonReset.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonReset.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonReset.Location = new System.Drawing.Point(8, 288);
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.Size = new System.Drawing.Size(80, 23);
			this.buttonReset.TabIndex = 3;
			this.buttonReset.Text = "Force reload";
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// timer
			// 
			this.timer.Enabled = true;
			this.timer.Interval = 200;
			this.timer.SynchronizingObject = this;
			this.timer.Elapsed += new System.Timers.ElapsedEventHandler(this.timer_Elapsed);
			// 
			// buttonResetDownloaded
			// 
			this.buttonResetDownloaded.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.buttonResetDownloaded.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonResetDownloaded.Location = new System.Drawing.Point(96, 288);
			this.buttonResetDownloaded.Name = "buttonResetDownloaded";
			this.buttonResetDownloaded.Size = new System.Drawing.Size(104, 23);
			this.buttonResetDownloaded.TabIndex = 4;
			this.buttonResetDownloaded.Text = "Reset downloaded";
			this.buttonResetDownloaded.Click += new System.EventHandler(this.buttonReset2_Click);
			// 
			// ProviderInfoForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(872, 326);
			this.Controls.Add(this.buttonResetDownloaded);
			this.Controls.Add(this.buttonReset);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.checkSSL);
			this.Controls.Add(this.tableTest);
			this.Name = "ProviderInfoForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Provider Infos";
			this.Load += new System.EventHandler(this.ServerTestForm_Load);
			this.Closed += new System.EventHandler(this.ServerTestForm_Closed);
			((System.ComponentModel.ISupportInitialize)(this.timer)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void ServerTestForm_Closed(object sender, System.EventArgs e)
		{
			// The timer is stopped first so no further tick touches controls after the form is
			// disposed.
			timer.Stop();
			Dispose();
		}

		private void ServerTestForm_Load(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// SynchronizingObject is set to the form, so this runs on the UI thread and can update
		/// controls directly.
		/// </summary>
		private void timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			List<NewsServer> l = NewsServerList.Instance.GetListNoWait();

			// Totals are cleared each tick because they are sums over the current snapshot, not
			// running totals.
			weightSumNormal = 0;
			weightSumFlatrate = 0;

			weightSumUpload = 0;
			speedSumNormal = 0;
			speedSumFlatrate = 0;
			speedSumUpload = 0;
			downloadedSum = 0;

			foreach ( NewsServer n in l )
			{
				if ( n.UploadServer )
				{
					weightSumUpload += n.Weight;
					speedSumUpload += n.WeightSpeed;
				}
				else if ( n.Flatrate )
				{
					weightSumFlatrate += n.Weight;
					speedSumFlatrate += n.WeightSpeed;
				}
				else
				{
					weightSumNormal += n.Weight;
					speedSumNormal += n.WeightSpeed;
				}

				downloadedSum += NewsServerList.Instance.GetDownloadedBytes( n.ID );
			}


			// Items are assigned only after the sums are complete, since Refresh makes the column
			// callbacks read them.
			tableTest.Items = l;
			tableTest.Refresh();

			labelInfo.Text = "Adjust Speed Param: " 
				+ Math.Round( NewsServerList.Instance.AdjustSpeedParam * 100.0 ) 
				+ " %";

			// Keeps the checkbox in step with the setting if it is changed elsewhere;
			// CheckedChanged then writes the same value back.
			checkSSL.Checked = Settings.EnablePipelining;
		}

		private void tableTest_DoubleClickItem(object sender, int i, string col)
		{
			// The table passes the clicked NewsServer as sender; the double click flips its
			// enabled flag.
			NewsServer n = (NewsServer)sender;
			NewsServerList.Instance.SetEnabled( n.ID, !NewsServerList.Instance.IsEnabled(n.ID) );
		}

		private void buttonReset_Click( object sender, System.EventArgs e )
		{
			NewsServerList.Instance.ForceReload();
		}

		private void checkSSL_CheckedChanged(object sender, System.EventArgs e)
		{
			// The checkbox is bound to the pipelining setting, not to SSL.
			Settings.EnablePipelining = checkSSL.Checked;
		}

		private void buttonReset2_Click( object sender, System.EventArgs e )
		{
			NewsServerList.Instance.ResetDownloaded();
		}
	}
}
