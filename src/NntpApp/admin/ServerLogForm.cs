/*
 * Connects to a named server, streams its log over RpcClient on a background thread, and shows the
 * entries in a list box that can be filtered by the RPC and Errors check boxes and by a search
 * string. LogThread.Run first fetches the server version, then GetLog calls back AddLogEntry once
 * per entry. The form keeps each entry in a capped queue, which the log thread and the UI thread
 * share under a lock, and waits while the UI thread displays it. Changing a filter rebuilds the
 * list from that queue. When the run ends, normally or by failure, ConnectionClosed re-enables
 * Connect.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;


using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.controls;

namespace NntpApp.admin {
	public class ServerLogForm : System.Windows.Forms.Form {
		/// <summary>
		/// Caps the history kept for refiltering; when the 100001st entry is added, the oldest one
		/// is dropped.
		/// </summary>
		private const int MaxHistoryEntries = 100000;
		/// <summary>
		/// Caps only the rebuild done by UpdateResults; live appends through AddLogEntry are not
		/// limited by it.
		/// </summary>
		private const int MaxResultEntries = 2000;
		
		private LogThread thread;
		private ListBox listBoxItems;
		private TextBox textBoxServer;
		private PlaceholderButton buttonConnect;
		private PlaceholderButton buttonClear;
		private PlaceholderButton buttonDisconnect;
		private CheckBox checkBoxRPC;
		private CheckBox checkBoxErrors;
		private bool showRpc;
		private StringSearch search;
		private TextBox textBoxVersion;
		/// <summary>
		/// Filled on the log thread and copied or cleared on the UI thread, so access goes through
		/// a lock on the queue itself.
		/// </summary>
		private Queue<RpcClient.LogEntry> logEntries = new Queue<RpcClient.LogEntry>();
		private TextBox textBoxStatus;
		private bool showErrors = true;
		private System.ComponentModel.Container components = null;
		private Label label1;
		private TextBox textBoxSearch;

		public ServerLogForm() {
			InitializeComponent();

			WinUtil.InitColors(this);
			Icon = WinUtil.MainWindow.GetIcon();
		}

		protected override void Dispose( bool disposing ) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.listBoxItems = new System.Windows.Forms.ListBox();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.buttonConnect = new PlaceholderButton();
			this.buttonClear = new PlaceholderButton();
			this.buttonDisconnect = new PlaceholderButton();
			this.checkBoxRPC = new System.Windows.Forms.CheckBox();
			this.checkBoxErrors = new System.Windows.Forms.CheckBox();
			this.textBoxVersion = new System.Windows.Forms.TextBox();
			this.textBoxStatus = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxSearch = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// listBoxItems
			// 
			this.listBoxItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listBoxItems.HorizontalScrollbar = true;
			this.listBoxItems.IntegralHeight = false;
			this.listBoxItems.Location = new System.Drawing.Point(4, 118);
			this.listBoxItems.Name = "listBoxItems";
			this.listBoxItems.Size = new System.Drawing.Size(844, 450);
			this.listBoxItems.TabIndex = 0;
			this.listBoxItems.DoubleClick += new System.EventHandler(this.listBoxItems_DoubleClick);
			// 
			// textBoxServer
			// 
			this.textBoxServer.Location = new System.Drawing.Point(4, 8);
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.Size = new System.Drawing.Size(196, 20);
			this.textBoxServer.TabIndex = 1;
			this.textBoxServer.Text = String.Empty;
			this.textBoxServer.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBoxServer_KeyDown);
			// 
			// buttonConnect
			// 
			this.buttonConnect.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonConnect.Location = new System.Drawing.Point(204, 8);
			this.buttonConnect.Name = "buttonConnect";
			this.buttonConnect.Size = new System.Drawing.Size(64, 23);
			this.buttonConnect.TabIndex = 2;
			this.buttonConnect.Text = "Connect";
			this.buttonConnect.Click += new System.EventHandler(this.buttonConnect_Click);
			// 
			// buttonClear
			// 
			this.buttonClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonClear.Location = new System.Drawing.Point(368, 8);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(72, 23);
			this.buttonClear.TabIndex = 3;
			this.buttonClear.Text = "Clear Log";
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// buttonDisconnect
			// 
			this.buttonDisconnect.Enabled = false;
			this.buttonDisconnect.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonDisconnect.Location = new System.Drawing.Point(272, 8);
			this.buttonDisconnect.Name = "buttonDisconnect";
			this.buttonDisconnect.Size = new System.Drawing.Size(80, 23);
			this.buttonDisconnect.TabIndex = 4;
			this.buttonDisconnect.Text = "Disconnect";
			this.buttonDisconnect.Click += new System.EventHandler(this.buttonDisconnect_Click);
			// 
			// checkBoxRPC
			// 
			this.checkBoxRPC.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxRPC.Location = new System.Drawing.Point(220, 41);
			this.checkBoxRPC.Name = "checkBoxRPC";
			this.checkBoxRPC.Size = new System.Drawing.Size(48, 24);
			this.checkBoxRPC.TabIndex = 5;
			this.checkBoxRPC.Text = "RPC";
			this.checkBoxRPC.CheckedChanged += new System.EventHandler(this.checkBoxRPC_CheckedChanged);
			// 
			// checkBoxErrors
			// 
			this.checkBoxErrors.Checked = true;
			this.checkBoxErrors.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxErrors.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBoxErrors.Location = new System.Drawing.Point(274, 41);
			this.checkBoxErrors.Name = "checkBoxErrors";
			this.checkBoxErrors.Size = new System.Drawing.Size(68, 24);
			this.checkBoxErrors.TabIndex = 6;
			this.checkBoxErrors.Text = "Errors";
			this.checkBoxErrors.CheckedChanged += new System.EventHandler(this.checkBoxErrors_CheckedChanged);
			// 
			// textBoxVersion
			// 
			this.textBoxVersion.Location = new System.Drawing.Point(4, 72);
			this.textBoxVersion.Name = "textBoxVersion";
			this.textBoxVersion.ReadOnly = true;
			this.textBoxVersion.Size = new System.Drawing.Size(196, 20);
			this.textBoxVersion.TabIndex = 7;
			// 
			// textBoxStatus
			// 
			this.textBoxStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.textBoxStatus.Location = new System.Drawing.Point(4, 96);
			this.textBoxStatus.Name = "textBoxStatus";
			this.textBoxStatus.ReadOnly = true;
			this.textBoxStatus.Size = new System.Drawing.Size(844, 20);
			this.textBoxStatus.TabIndex = 8;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(1, 44);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(44, 13);
			this.label1.TabIndex = 9;
			this.label1.Text = "Search:";
			// 
			// textBoxSearch
			// 
			this.textBoxSearch.Location = new System.Drawing.Point(51, 41);
			this.textBoxSearch.Name = "textBoxSearch";
			this.textBoxSearch.Size = new System.Drawing.Size(149, 20);
			this.textBoxSearch.TabIndex = 10;
			this.textBoxSearch.TextChanged += new System.EventHandler(this.textBoxSearch_TextChanged);
			// 
			// ServerLogForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(852, 574);
			this.Controls.Add(this.textBoxSearch);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxStatus);
			this.Controls.Add(this.textBoxVersion);
			this.Controls.Add(this.checkBoxErrors);
			this.Controls.Add(this.textBoxServer);
			this.Controls.Add(this.checkBoxRPC);
			this.Controls.Add(this.buttonDisconnect);
			this.Controls.Add(this.buttonClear);
			this.Controls.Add(this.buttonConnect);
			this.Controls.Add(this.listBoxItems);
			this.Name = "ServerLogForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Server Log";
			this.Closed += new System.EventHandler(this.ServerLogForm_Closed);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// The history is cleared as well, so a later filter change cannot bring back the cleared
		/// lines.
		/// </summary>
		private void buttonClear_Click(object sender, EventArgs e) {
			listBoxItems.Items.Clear();
			lock (logEntries) {
				logEntries.Clear();
			}
		}

		private void ServerLogForm_Closed(object sender, System.EventArgs e) {
			this.Dispose();
		}

		/// <summary>
		/// The buttons are swapped before the thread starts so a second Connect cannot be clicked
		/// mid-run; _ConnectionClosed swaps them back.
		/// </summary>
		private void buttonConnect_Click(object sender, System.EventArgs e) {
			buttonConnect.Enabled = false;
			buttonDisconnect.Enabled = true;
			textBoxStatus.Text = String.Empty;

			logEntries.Clear();
			thread = new LogThread(this, textBoxServer.Text);
		}

		private void buttonDisconnect_Click(object sender, System.EventArgs e) {
			if (thread != null) {
				thread.Close();
			}
		}

		private class LogThread {
			private ServerLogForm form;
			private string server;
			/// <summary>
			/// Volatile because Close sets it on the UI thread while Run reads it on the log
			/// thread.
			/// </summary>
			private volatile bool close;

			public LogThread(ServerLogForm form, string server) {
				this.form = form;
				this.server = server;
				ThreadUtil.StartThread("Log", new ThreadStart(this.Run));
			}

			public void Close() {
				close = true;
			}

			/// <summary>
			/// Hands false back to GetLog once Close has been called or the form is disposed.
			/// </summary>
			private bool AddLogEntry(RpcClient.LogEntry entry) {
				if (close) {
					return false;
				}

				return form.AddLogEntry(entry);
			}

			/// <summary>
			/// Any exception from connecting or reading is swallowed; the finally block still
			/// resets the version box and buttons.
			/// </summary>
			private void Run() {
				try {
					using (RpcClient client = new RpcClient(server)) {
						string version = client.GetServerVersion();
						form.SetServerVersion(version);

						client.GetLog(new RpcClient.LogEntryDlg(AddLogEntry));
					}
				} catch {
				} finally {
					form.ConnectionClosed();
				}
			}
		}

		/// <summary>
		/// Runs on the log thread and blocks until the UI thread has shown the entry, so lines
		/// appear in arrival order.
		/// </summary>
		public bool AddLogEntry(RpcClient.LogEntry entry) {
			if (this.IsDisposed) {
				return false;
			}

			lock (logEntries) {
				logEntries.Enqueue(entry);
				while (logEntries.Count > MaxHistoryEntries) {
					logEntries.Dequeue();
				}
			}

			ThreadUtilWindows.RunInMainThreadWait(this, delegate() {
				_AddLogEntry(entry, true);
			});
			return true;
		}

		/// <summary>
		/// Hides RPC lines (messages starting with "RPC") unless showRpc is set, hides errors
		/// unless showErrors is set, and hides entries that do not match the current search.
		/// </summary>
		private bool ShowLogEntry(RpcClient.LogEntry entry) {
			if (!showRpc && entry.Message != null && entry.Message.StartsWith("RPC")) {
				return false;
			}
			if (!showErrors && entry.IsError) {
				return false;
			}
			if (search != null && !MatchesSearch(entry, search)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// The message is checked first; error entries can also match on their error message, stack
		/// trace or type.
		/// </summary>
		private bool MatchesSearch(RpcClient.LogEntry entry, StringSearch search) {
			if (search != null) {
				if (entry.Message != null && search.Search(entry.Message)) {
					return true;
				}
				if (entry.IsError) {
					if ((entry.ErrMessage != null && search.Search(entry.ErrMessage)) ||
						(entry.ErrStacktrace != null && search.Search(entry.ErrStacktrace)) ||
						(entry.ErrType != null && search.Search(entry.ErrType))) {
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Memory lines update the status box even when filtered out. Returns true for hidden
		/// entries too, and false only if the form is disposed or an exception occurs. Callers that
		/// already wrap BeginUpdate pass false.
		/// </summary>
		private bool _AddLogEntry(RpcClient.LogEntry entry, bool useBeginUpdate) {
			try {
				if (this.IsDisposed) {
					return false;
				}

				if (entry.Message != null && entry.Message.StartsWith("* Memory:")) {
					textBoxStatus.Text = entry.Message;
				}

				if (!ShowLogEntry(entry)) {
					return true;
				}

				int bottom = listBoxItems.SelectedIndex;
				// Auto-scroll when nothing is selected (-1), the first item is selected, or the
				// last one is; with 10 items and index 9 selected, the view follows, but with
				// index 4 it stays.
				bool scrollToBottom = bottom <= 0 || bottom == listBoxItems.Items.Count - 1;

				if (useBeginUpdate) {
					listBoxItems.BeginUpdate();
				}

				try {
					if (StringUtil.IsNotEmpty(entry.Message)) {
						foreach (string s in StringUtil.SplitLines(entry.Message)) {
							listBoxItems.Items.Add(s);
						}
					}

					if (entry.IsError) {
						if (entry.ErrMessage != null) {
							listBoxItems.Items.Add(entry.ErrMessage);
						}
						if (entry.ErrType != null) {
							listBoxItems.Items.Add(entry.ErrType);
						}

						foreach (string s in StringUtil.SplitLines(entry.ErrStacktrace)) {
							listBoxItems.Items.Add(s);
						}
					}

					if (scrollToBottom) {
						listBoxItems.SelectedIndex = listBoxItems.Items.Count - 1;
					}
				} finally {
					if (useBeginUpdate) {
						listBoxItems.EndUpdate();
					}
				}

				return true;
			} catch (Exception e) {
				AppLog.Log("ViewLog", e);
				return false;
			}
		}

		/// <summary>
		/// Called from the log thread: the version reset waits for the UI thread, while the button
		/// reset is only posted to it.
		/// </summary>
		public void ConnectionClosed() {
			SetServerVersion(String.Empty);
			if (!this.IsDisposed) {
				this.BeginInvoke(new ThreadStart(_ConnectionClosed));
			}
		}

		private void _ConnectionClosed() {
			buttonConnect.Enabled = true;
			buttonDisconnect.Enabled = false;
		}

		/// <summary>
		/// Enter acts as Connect only while Connect is enabled.
		/// </summary>
		private void textBoxServer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
			if (e.KeyCode == Keys.Enter) {
				if (buttonConnect.Enabled) {
					buttonConnect_Click(this, null);
				}
			}
		}

		/// <summary>
		/// Lines for thread, file or image searches open the matching search link; any other line
		/// is ignored.
		/// </summary>
		private void listBoxItems_DoubleClick(object sender, EventArgs e) {
			string text = listBoxItems.SelectedItem as string;

			if (text == null) {
				return;
			}

			string category, searchText;
			if (ParseSearch(text, "Search threads:", true, out category, out searchText)) {
				AppCommandsWindows.Instance.OpenLink(this, LinkFactory.Instance.NewSearchThreadLink(searchText).ToString(), false, null);
			} else if (ParseSearch(text, "Search files:", true, out category, out searchText)) {
				AppCommandsWindows.Instance.OpenLink(this, LinkFactory.Instance.NewSearchFileLink(searchText).ToString(), false, null);
			} else if (ParseSearch(text, "Search images:", false, out category, out searchText)) {
				AppCommandsWindows.Instance.OpenLink(this, LinkFactory.Instance.NewSearchImageLink(searchText).ToString(), false, null);
			}
		}

		/// <summary>
		/// For "Search files: music / foo bar" with isCategory true, category is "music" and
		/// searchText is "foo bar". A line without '/' fails. With isCategory false, the whole
		/// trimmed remainder is the search text.
		/// </summary>
		private bool ParseSearch(string line, string prefix, bool isCategory, out string category, out string searchText) {
			category = null;
			searchText = null;

			if (!line.StartsWith(prefix)) {
				return false;
			}

			line = line.Substring(prefix.Length).Trim();
			if (isCategory) {
				int i = line.IndexOf('/');
				if (i == -1) {
					return false;
				}

				category = line.Substring(0, i).Trim();
				searchText = line.Substring(i + 1).Trim();
				return true;
			} else {
				searchText = line;
				return true;
			}
		}

		private void checkBoxRPC_CheckedChanged(object sender, System.EventArgs e) {
			showRpc = checkBoxRPC.Checked;
			UpdateResults();
		}

		private void checkBoxErrors_CheckedChanged(object sender, System.EventArgs e) {
			showErrors = checkBoxErrors.Checked;
			UpdateResults();
		}

		/// <summary>
		/// Waits for the UI thread; any exception is ignored.
		/// </summary>
		private void SetServerVersion(string version) {
			try {
				ThreadUtilWindows.RunInMainThreadWait(this, delegate() {
					textBoxVersion.Text = version;
				});
			} catch {
				// ignore
			}
		}

		private void textBoxSearch_TextChanged(object sender, EventArgs e) {
			string text = textBoxSearch.Text; ;
			// Empty text clears the search, so the search filter lets every entry through.
			search = StringUtil.IsNotEmpty(text) ? StringSearch.Parse(text) : null;
			UpdateResults();
		}

		/// <summary>
		/// Copies the queue under the lock so filtering runs without blocking the log thread. Then
		/// keeps the newest matches; e.g. with 2500 matches, only entries 500 to 2499 are shown.
		/// </summary>
		private void UpdateResults() {
			try {
				List<RpcClient.LogEntry> list;
				lock (logEntries) {
					list = new List<RpcClient.LogEntry>(logEntries);
				}

				List<RpcClient.LogEntry> filteredList = new List<RpcClient.LogEntry>();
				foreach (RpcClient.LogEntry entry in list) {
					if (ShowLogEntry(entry)) {
						filteredList.Add(entry);
					}
				}

				if (filteredList.Count > MaxResultEntries) {
					filteredList = filteredList.GetRange(filteredList.Count - MaxResultEntries, MaxResultEntries);
				}

				listBoxItems.BeginUpdate();
				try {
					listBoxItems.Items.Clear();
					foreach (RpcClient.LogEntry entry in filteredList) {
						_AddLogEntry(entry, false);
					}
				} finally {
					listBoxItems.EndUpdate();
				}
			} catch (Exception e) {
				AppLog.Log(e);
			}
		}
	}
} // end namespace
