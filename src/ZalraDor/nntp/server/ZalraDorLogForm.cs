/*
 * Shows a live log read from a server through RpcClient: a background LogThread fetches the server
 * version, subscribes to the log and hands each entry to AddLogEntry. AddLogEntry keeps every
 * entry in a bounded queue shared with the UI thread and has AddLogEntryDirect draw it on the main
 * thread if it passes the progress, error and text filters. Changing any filter rebuilds the list
 * from that queue through RefilterList. Double-clicking a line that starts with a known prefix
 * opens a search link.
 */
namespace ZalraDor.nntp.server
{
	using System;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using System.Collections.Generic;

	using NntpApp.nntp;
	using NntpApp.nntp.server;
	using NntpApp.search;
	using NntpApp.util;
	using ZalraDor.search;

	public class ZalraDorLogForm : Form
	{
		/// <summary>
		/// Cap on stored entries; past it, the oldest are dropped.
		/// </summary>
		private const int MAX_LOG_ENTRIES = 100000;
		/// <summary>
		/// Cap on entries redrawn by RefilterList, which keeps only the newest; 5000 matches yield
		/// the last 2000.
		/// </summary>
		private const int MAX_ENTRIES = 2000;

		/// <summary>
		/// The current reader; each Start replaces it, and Stop acts on the latest one only.
		/// </summary>
		private ZalraDorLogForm.LogThread m_LogThread;
		private bool m_ShowProgressMessages;
		private bool m_ShowErrorMessages;
		private StringSearch m_TextFilter;
		/// <summary>
		/// All received entries, shown or not, so filters can be reapplied; AddLogEntry,
		/// OnClearClicked and RefilterList lock it because the reader thread writes to it.
		/// </summary>
		private Queue<RpcClient.LogEntry> m_ReceivedEntries;

		private System.Windows.Forms.ListBox m_List;
		private System.Windows.Forms.TextBox m_Address;
		private System.Windows.Forms.Button m_Start;
		private System.Windows.Forms.Button m_Clear;
		private System.Windows.Forms.Button m_Stop;
		private System.Windows.Forms.CheckBox m_ProgressMessages;
		private System.Windows.Forms.CheckBox m_ErrorMessages;
		private System.Windows.Forms.TextBox m_Version;
		private System.Windows.Forms.TextBox m_Status;
		private System.Windows.Forms.Label m_LabelFilter;
		private System.Windows.Forms.TextBox m_Filter;
		private System.ComponentModel.Container components = null;

		public ZalraDorLogForm()
		{
			m_LogThread=null;
			m_ShowProgressMessages=false;
			// These defaults match the designer's checkbox states, Errors checked and Prog.
			// unchecked.
			m_ShowErrorMessages=true;
			m_TextFilter=null;
			m_ReceivedEntries=new Queue<RpcClient.LogEntry>();

			InitializeComponent();
			WinUtil.InitColors(this);
			Icon=WinUtil.MainWindow.GetIcon();
		}
                
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components!=null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.m_List = new System.Windows.Forms.ListBox();
			this.m_Address = new System.Windows.Forms.TextBox();
			this.m_Start = new System.Windows.Forms.Button();
			this.m_Clear = new System.Windows.Forms.Button();
			this.m_Stop = new System.Windows.Forms.Button();
			this.m_ProgressMessages = new System.Windows.Forms.CheckBox();
			this.m_ErrorMessages = new System.Windows.Forms.CheckBox();
			this.m_Version = new System.Windows.Forms.TextBox();
			this.m_Status = new System.Windows.Forms.TextBox();
			this.m_LabelFilter = new System.Windows.Forms.Label();
			this.m_Filter = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// m_List
			// 
			this.m_List.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_List.HorizontalScrollbar = true;
			this.m_List.IntegralHeight = false;
			this.m_List.Location = new System.Drawing.Point(4, 118);
			this.m_List.Name = "m_List";
			this.m_List.Size = new System.Drawing.Size(844, 450);
			this.m_List.TabIndex = 0;
			this.m_List.DoubleClick += new System.EventHandler(this.OnEntryDoubleClicked);
			// 
			// m_Address
			// 
			this.m_Address.Location = new System.Drawing.Point(4, 8);
			this.m_Address.Name = "m_Address";
			this.m_Address.Size = new System.Drawing.Size(196, 20);
			this.m_Address.TabIndex = 1;
			this.m_Address.Text = "203.0.113.1";
			this.m_Address.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnAddressKeyDown);
			// 
			// m_Start
			// 
			this.m_Start.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_Start.Location = new System.Drawing.Point(204, 8);
			this.m_Start.Name = "m_Start";
			this.m_Start.Size = new System.Drawing.Size(64, 23);
			this.m_Start.TabIndex = 2;
			this.m_Start.Text = "&Start";
			this.m_Start.Click += new System.EventHandler(this.OnStartClicked);
			// 
			// m_Clear
			// 
			this.m_Clear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_Clear.Location = new System.Drawing.Point(368, 8);
			this.m_Clear.Name = "m_Clear";
			this.m_Clear.Size = new System.Drawing.Size(72, 23);
			this.m_Clear.TabIndex = 3;
			this.m_Clear.Text = "&Clear Log";
			this.m_Clear.Click += new System.EventHandler(this.OnClearClicked);
			// 
			// m_Stop
			// 
			this.m_Stop.Enabled = false;
			this.m_Stop.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_Stop.Location = new System.Drawing.Point(272, 8);
			this.m_Stop.Name = "m_Stop";
			this.m_Stop.Size = new System.Drawing.Size(80, 23);
			this.m_Stop.TabIndex = 4;
			this.m_Stop.Text = "S&top";
			this.m_Stop.Click += new System.EventHandler(this.OnStopClicked);
			// 
			// m_ProgressMessages
			// 
			this.m_ProgressMessages.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_ProgressMessages.Location = new System.Drawing.Point(220, 41);
			this.m_ProgressMessages.Name = "m_ProgressMessages";
			this.m_ProgressMessages.Size = new System.Drawing.Size(48, 24);
			this.m_ProgressMessages.TabIndex = 5;
			this.m_ProgressMessages.Text = "Prog.";
			this.m_ProgressMessages.CheckedChanged += new System.EventHandler(this.OnProgressMessagesChanged);
			// 
			// m_ErrorMessages
			// 
			this.m_ErrorMessages.Checked = true;
			this.m_ErrorMessages.CheckState = System.Windows.Forms.CheckState.Checked;
			this.m_ErrorMessages.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.m_ErrorMessages.Location = new System.Drawing.Point(274, 41);
			this.m_ErrorMessages.Name = "m_ErrorMessages";
			this.m_ErrorMessages.Size = new System.Drawing.Size(68, 24);
			this.m_ErrorMessages.TabIndex = 6;
			this.m_ErrorMessages.Text = "Errors";
			this.m_ErrorMessages.CheckedChanged += new System.EventHandler(this.OnErrorMessagesChanged);
			// 
			// m_Version
			// 
			this.m_Version.Location = new System.Drawing.Point(4, 72);
			this.m_Version.Name = "m_Version";
			this.m_Version.ReadOnly = true;
			this.m_Version.Size = new System.Drawing.Size(196, 20);
			this.m_Version.TabIndex = 7;
			// 
			// m_Status
			// 
			this.m_Status.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_Status.Location = new System.Drawing.Point(4, 96);
			this.m_Status.Name = "m_Status";
			this.m_Status.ReadOnly = true;
			this.m_Status.Size = new System.Drawing.Size(844, 20);
			this.m_Status.TabIndex = 8;
			// 
			// m_LabelFilter
			// 
			this.m_LabelFilter.AutoSize = true;
			this.m_LabelFilter.Location = new System.Drawing.Point(1, 44);
			this.m_LabelFilter.Name = "m_LabelFilter";
			this.m_LabelFilter.Size = new System.Drawing.Size(44, 13);
			this.m_LabelFilter.TabIndex = 9;
			this.m_LabelFilter.Text = "Filter:";
			// 
			// m_Filter
			// 
			this.m_Filter.Location = new System.Drawing.Point(51, 41);
			this.m_Filter.Name = "m_Filter";
			this.m_Filter.Size = new System.Drawing.Size(149, 20);
			this.m_Filter.TabIndex = 10;
			this.m_Filter.TextChanged += new System.EventHandler(this.OnFilterChanged);
			// 
			// ZalraDorLogForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(852, 574);
			this.Controls.Add(this.m_Filter);
			this.Controls.Add(this.m_LabelFilter);
			this.Controls.Add(this.m_Status);
			this.Controls.Add(this.m_Version);
			this.Controls.Add(this.m_ErrorMessages);
			this.Controls.Add(this.m_Address);
			this.Controls.Add(this.m_ProgressMessages);
			this.Controls.Add(this.m_Stop);
			this.Controls.Add(this.m_Clear);
			this.Controls.Add(this.m_Start);
			this.Controls.Add(this.m_List);
			this.Name = "ZalraDorLogForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "ZalraDor Log";
			this.Closed += new System.EventHandler(this.OnWindowClosed);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Clearing the stored entries too keeps a later refilter from bringing the lines back.
		/// </summary>
		private void OnClearClicked(object sender,EventArgs e)
		{
			m_List.Items.Clear();
			lock(m_ReceivedEntries)
			{
				m_ReceivedEntries.Clear();
			}
		}

		private void OnWindowClosed(object sender,EventArgs e)
		{
			Dispose();
		}

		/// <summary>
		/// Start stays disabled until ConnectionClosed re-enables it.
		/// </summary>
		private void OnStartClicked(object sender, System.EventArgs e)
		{
			m_Start.Enabled=false;
			m_Stop.Enabled=true;
			m_Status.Text="";
			m_ReceivedEntries.Clear();

			m_LogThread=new ZalraDorLogForm.LogThread(this,m_Address.Text);
		}

		private void OnStopClicked(object sender, System.EventArgs e)
		{
			if(m_LogThread!=null)
			{
				m_LogThread.Stop();
			}
		}

		/// <summary>
		/// Runs on the reader thread for each entry; it returns false once the form is disposed,
		/// and HandleEntry passes that result back to GetLog.
		/// </summary>
		public bool AddLogEntry(RpcClient.LogEntry entry)
		{
			if(IsDisposed)
			{
				return false;
			}

			lock(m_ReceivedEntries)
			{
				m_ReceivedEntries.Enqueue(entry);

				// Oldest first: with 100000 stored, the next enqueue drops the first entry.
				while(m_ReceivedEntries.Count>MAX_LOG_ENTRIES)
				{
					m_ReceivedEntries.Dequeue();
				}
			}

			ThreadUtilWindows.RunInMainThreadWait(this,new ThreadStart(
				delegate()
				{
					AddLogEntryDirect(entry,true);
				}
				));

			return true;
		}

		/// <summary>
		/// An entry is hidden if it is a "Progress" message while Prog. is unchecked, an error
		/// while Errors is unchecked, or fails a set text filter.
		/// </summary>
		private bool IsShow(RpcClient.LogEntry entry)
		{
			if(!m_ShowProgressMessages && entry.Message!=null && entry.Message.StartsWith("Progress"))
			{
				return false;
			}

			if(!m_ShowErrorMessages && entry.IsError)
			{
				return false;
			}

			if(m_TextFilter!=null && !IsTextFilterMatch(entry,m_TextFilter))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// A match on the message is enough; error entries may also match on their error message,
		/// stack trace or type.
		/// </summary>
		private bool IsTextFilterMatch(RpcClient.LogEntry entry,StringSearch m_TextFilter)
		{
			if(m_TextFilter!=null)
			{
				if(entry.Message!=null && m_TextFilter.Search(entry.Message))
				{
					return true;
				}

				if(entry.IsError)
				{
					if(
						(entry.ErrMessage!=null && m_TextFilter.Search(entry.ErrMessage))
						||
						(entry.ErrStacktrace!=null && m_TextFilter.Search(entry.ErrStacktrace))
						||
						(entry.ErrType!=null && m_TextFilter.Search(entry.ErrType))
					)
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// begin tells whether this call brackets its own BeginUpdate/EndUpdate; RefilterList
		/// passes false because it brackets the whole rebuild. Returns false only when disposed or
		/// on an exception.
		/// </summary>
		private bool AddLogEntryDirect(RpcClient.LogEntry entry,bool begin)
		{
			try
			{
				if(IsDisposed)
				{
					return false;
				}

				// This runs before IsShow, so "Uptime" messages update the status box even when
				// filtered out.
				if(entry.Message!=null && entry.Message.StartsWith("Uptime"))
				{
					m_Status.Text=entry.Message;
				}

				if(!IsShow(entry))
				{
					return true;
				}

				int selected=m_List.SelectedIndex;
				bool select=(selected<=0 || selected==m_List.Items.Count-1);

				if(begin)
				{
					m_List.BeginUpdate();
				}
				try
				{
					if(StringUtil.IsNotEmpty(entry.Message))
					{
						foreach(string msg in StringUtil.SplitLines(entry.Message))
						{
							m_List.Items.Add(msg);
						}
					}

					if(entry.IsError)
					{
						// For an error entry, the message and type are added as they are when
						// present, and the stack trace is split into lines.
						if(entry.ErrMessage!=null)
						{
							m_List.Items.Add(entry.ErrMessage);
						}
						if(entry.ErrType!=null)
						{
							m_List.Items.Add(entry.ErrType);
						}

						if(entry.ErrStacktrace!=null)
						{
							foreach(string msg in StringUtil.SplitLines(entry.ErrStacktrace))
							{
								m_List.Items.Add(msg);
							}
						}
					}

					if(select)
					{
						m_List.SelectedIndex=m_List.Items.Count-1;
					}
				}
				finally
				{
					if(begin)
					{
						m_List.EndUpdate();
					}
				}

				return true;
			}
			catch(Exception x)
			{
				AppLog.Log("AddLogEntryDirect",x);
				return false;
			}
		}

		/// <summary>
		/// Called from the reader's finally block on its own thread.
		/// </summary>
		public void ConnectionClosed()
		{
			SetVersion("");

			if(!IsDisposed)
			{
				// BeginInvoke queues the button reset without waiting for it.
				BeginInvoke(new ThreadStart(DoConnectionClosed));
			}
		}

		private void DoConnectionClosed()
		{
			m_Start.Enabled=true;
			m_Stop.Enabled=false;
		}

		private void OnAddressKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(e.KeyCode==Keys.Enter && m_Start.Enabled)
			{
				OnStartClicked(this,null);
			}
		}

		private void OnEntryDoubleClicked(object sender, System.EventArgs e)
		{
			string text=m_List.SelectedItem as string;
			if(text==null)
			{
				return;
			}

			string number;
			string query;

			// Thread and file-list lines carry "number / query", with the number looked up through
			// ServerCategory.GetByCode; image-list lines carry only a query.
			if(IsSearchLink(text,"Open search thread: ",true,out number,out query))
			{
				AppCommandsWindows.Instance.OpenLink(this,LinkFactory.Instance.NewSearchThreadLink(new SearchQueryZalraDor(query,ServerCategory.GetByCode(number))).ToString(),false,null);
			}
			else if(IsSearchLink(text,"Open search file list: ",true,out number,out query))
			{
				AppCommandsWindows.Instance.OpenLink(this,LinkFactory.Instance.NewSearchFileLink(new SearchQueryZalraDor(query,ServerCategory.GetByCode(number))).ToString(),false,null);
			}
			else if(IsSearchLink(text,"Open search image list: ",false,out number,out query))
			{
				AppCommandsWindows.Instance.OpenLink(this,LinkFactory.Instance.NewSearchImageLink(query).ToString(),false,null);
			}
		}

		/// <summary>
		/// Splits at the first '/': "Open search thread: 5 / foo bar" gives number "5" and query
		/// "foo bar"; without a '/' it returns false when a number is needed.
		/// </summary>
		private bool IsSearchLink(string text,string pref,bool needs_num,out string number,out string query)
		{
			number=null;
			query=null;

			if(!text.StartsWith(pref))
			{
				return false;
			}

			text=text.Substring(pref.Length).Trim();

			if(needs_num)
			{
				int p11=text.IndexOf('/');
				if(p11==-1)
				{
					return false;
				}

				number=text.Substring(0,p11).Trim();
				query=text.Substring(p11+1).Trim();
			}
			else
			{
				query=text;
			}

			return true;
		}

		private void OnProgressMessagesChanged(object sender, System.EventArgs e)
		{
			m_ShowProgressMessages=m_ProgressMessages.Checked;
			RefilterList();
		}

		private void OnErrorMessagesChanged(object sender, System.EventArgs e)
		{
			m_ShowErrorMessages=m_ErrorMessages.Checked;
			RefilterList();
		}

		/// <summary>
		/// Called from the reader thread; any exception from running on the main thread is ignored.
		/// </summary>
		private void SetVersion(string s)
		{
			ZalraDorLogForm.SetVersionHelper helper=new ZalraDorLogForm.SetVersionHelper();
			helper.owner=this;
			helper.version=s;

			try
			{
				ThreadUtilWindows.RunInMainThreadWait(this,new ThreadStart(helper.DoSetVersion));
			}
			catch
			{
			}
		}

		/// <summary>
		/// helper-class that sets the version-text.
		/// </summary>
		private class SetVersionHelper
		{
			public string version;
			public ZalraDorLogForm owner;

			public void DoSetVersion()
			{
				owner.m_Version.Text=version;
			}
		}

		/// <summary>
		/// Listener class that does the log I/O portion.
		/// </summary>
		private class LogThread
		{
			private ZalraDorLogForm m_Owner;
			private string m_Address;
			/// <summary>
			/// Volatile because Stop sets it on the UI thread while HandleEntry reads it on the
			/// reader thread.
			/// </summary>
			private volatile bool m_Stopping;

			public LogThread(ZalraDorLogForm owner,string addr)
			{
				m_Owner=owner;
				m_Address=addr;
				m_Stopping=false;

				ThreadUtil.StartThread("LogThread",new ThreadStart(DoRun));
			}

			public void Stop()
			{
				m_Stopping=true;
			}

			/// <summary>
			/// Once stopping, false is returned to GetLog instead of passing the entry on.
			/// </summary>
			private bool HandleEntry(RpcClient.LogEntry entry)
			{
				if(m_Stopping)
				{
					return false;
				}

				return m_Owner.AddLogEntry(entry);
			}

			/// <summary>
			/// The version is read before subscribing; GetLog then delivers entries until it
			/// returns. Exceptions end the run quietly, and finally always calls ConnectionClosed
			/// so the buttons reset.
			/// </summary>
			private void DoRun()
			{
				try
				{
					using(RpcClient client=new RpcClient(m_Address))
					{
						//
						//	Get server-version.
						//
						string version=client.GetServerVersion();
						m_Owner.SetVersion(version);

						//
						//	Subscribe to the log, and receive entries to the handler until finished.
						//
						client.GetLog(new RpcClient.LogEntryDlg(HandleEntry));
					}
				}
				catch
				{
				}
				finally
				{
					m_Owner.ConnectionClosed();
				}
			}
		}

		private void OnFilterChanged(object sender, System.EventArgs e)
		{
			string f=m_Filter.Text;
			// Empty text removes the filter; IsShow then skips the text test.
			m_TextFilter=StringUtil.IsNotEmpty(f) ? StringSearch.Parse(f) : null;

			RefilterList();
		}

		/// <summary>
		/// Snapshots the queue under the lock so the reader can keep enqueuing, filters the copy,
		/// keeps the newest MAX_ENTRIES and redraws them inside one BeginUpdate.
		/// </summary>
		private void RefilterList()
		{
			try
			{
				List<RpcClient.LogEntry> all;

				lock(m_ReceivedEntries)
				{
					all=new List<RpcClient.LogEntry>(m_ReceivedEntries);
				}

				List<RpcClient.LogEntry> shown=new List<RpcClient.LogEntry>();

				foreach(RpcClient.LogEntry entry in all)
				{
					if(IsShow(entry))
					{
						shown.Add(entry);
					}
				}

				if(shown.Count>MAX_ENTRIES)
				{
					shown=shown.GetRange(shown.Count-MAX_ENTRIES,MAX_ENTRIES);
				}

				m_List.BeginUpdate();
				try
				{
					m_List.Items.Clear();

					foreach(RpcClient.LogEntry entry in shown)
					{
						AddLogEntryDirect(entry,false);
					}
				}
				finally
				{
					m_List.EndUpdate();
				}
			}
			catch(Exception x)
			{
				AppLog.Log(x);
			}
		}
	}
}
