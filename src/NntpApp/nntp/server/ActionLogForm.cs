/*
 * Shows a server action log in a sortable, filterable table and lets the operator undo, ban or
 * change rename rights for the users behind the entries. When the form loads, a background thread
 * fetches every entry over a monitoring RPC client and keeps the full list in Items. It also keeps
 * Users, the set of "user:" names seen often enough to count as known. Each refresh goes through
 * UpdateList, which runs on the UI thread and sorts Items in place. It then filters by action
 * type, search text and, if checked, known users before handing the result to the table. Undo,
 * user undo and clear-log calls update Items locally after the RPC succeeds, so the server is not
 * queried again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;
using MenuItem=System.Windows.Forms.MenuItem;
using ContextMenu=System.Windows.Forms.ContextMenu;
using DialogResult=System.Windows.Forms.DialogResult;
using ThreadStart=System.Threading.ThreadStart;

namespace NntpApp.nntp.server {
	public class ActionLogForm:Form {
		/// <summary>
		/// Must match one of the column names that Sort recognises; the default sorts by creation
		/// time.
		/// </summary>
		string SortColumn = "Run Time";
		bool SortAscending = true;

		/// <summary>
		/// Full unfiltered list from the last load or local edit; every filter and refresh starts
		/// from it.
		/// </summary>
		List<ActionLog> Items = new List<ActionLog>();
		/// <summary>
		/// Lower-cased "user:" names that occur in at least eight entries, rebuilt on each load.
		/// </summary>
		Set<string> Users = new Set<string>();

		TableActionLog table1;
		private ContextMenu contextMenu1;
		private MenuItem menuItem1;
		private MenuItem menuItem2;
		private MenuItem menuItem3;
		private MenuItem menuItem4;
		private IContainer components = null;
		private MenuItem menuItem5;
		private MenuItem menuItem6;
		private MenuItem menuItem7;
		private ComboBox comboBox1;
		private MenuItem UndoAllForThisUser;
		private MenuItem BanUser;
		private Label label1;
		private Label label2;
		private TextBox textBox1;
		private Button button1;
		private Button button2;
		private CheckBox checkBox1;

		public ActionLogForm() {
			InitializeComponent();

			// Runs after InitializeComponent because it configures table1, which that call
			// creates.
			InitColumns();
			WinUtil.InitColors(this);

			Icon = ZalraDor.forms.ZalraDorForm.Instance.Icon;
		}

		/// <summary>
		/// Runs on a worker thread started from the Load handler, so the RPC call does not block
		/// the UI.
		/// </summary>
		void LoadThread() {
			WinUtil.SetBusy(this, true);
			try {

				List<nntp.server.ActionLog> items;
				using (RpcClient client = new RpcClient(RpcClient.ServerType.Monitoring)) {
					items = client.GetLogEntries();
				}
				this.Items = items;
				Users = GetUsers(items);

				// The form may have been closed while the RPC call was running; refreshing a
				// disposed form is skipped.
				if (!IsDisposed) {
					UpdateList(items);
				}
			} catch(Exception ee) {
				ZalraDorUtil.Error(this, ee);
			} finally {
				WinUtil.SetBusy(this, false);
			}
		}

		/// <summary>
		/// Counts every entry that names a user, adding one per entry per distinct name. Only names
		/// reaching 8 are kept, so a user seen in 7 entries is not "known".
		/// </summary>
		Set<string> GetUsers(List<ActionLog> items) {
			
			Map<string, int> map = new Map<string, int>();
			foreach (ActionLog item in items) {
				foreach (string user in GetSingleLogUsers(item)) {
					
					if (map.ContainsKey(user)) {
						map[user]=map[user]+1;
					} else {
						map[user]=1;
					}
				}

			}

			Set<string> result = new Set<string>();
			foreach (string user in map.Keys) {
				int amount = map[user];
				if (amount >= 8) {
					result.Add(user);
				}
			}

			return result;
		}

		/// <summary>
		/// Checks all three parameters, so one entry can yield up to three names. The set collapses
		/// duplicates, so a name repeated within one entry counts once.
		/// </summary>
		Set<string> GetSingleLogUsers(ActionLog a) {
			Set<string> result = new Set<string>();
			AddUser(result, a.Param1);
			AddUser(result, a.Param2);
			AddUser(result, a.Param3);
			return result;
		}

		void AddUser(Set<string> users, string a) {
			if (StringUtil.IsNotEmpty(a)) {
				// Lower-casing first makes the prefix test and the later set lookups
				// case-insensitive.
				a = a.ToLower();
				if (a.StartsWith("user:")) {
					users.Add(a);
				}
			}
		}

		/// <summary>
		/// Keeps an entry if any of its names is in Users; the break stops an entry from being
		/// added twice.
		/// </summary>
		List<ActionLog> FilterUsers(List<ActionLog> items) {
			List<ActionLog> result = new List<ActionLog>();
			foreach (ActionLog item in items) {
				foreach (string user in GetSingleLogUsers(item)) {
					if (Users.Contains(user)) {
						result.Add(item);
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Posts the work to the UI thread without waiting, so callers on worker threads return at
		/// once. The sort works on the passed list itself, so Items stays sorted. The filters then
		/// build new lists, and the known-user filter only applies when the checkbox is ticked.
		/// </summary>
		void UpdateList(List<ActionLog> items) {
			ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(delegate() {
				List<ActionLog> list = items;

				Sort(list);

				list = FilterAction(list);
				list = FilterSearchList(list);

				if (checkBox1.Checked) {
					list = FilterUsers(list);
				}

				table1.Items = list;
				// Selection and scroll position are reset because the row indices from the old
				// list no longer match the new one.
				table1.SetNoSelection();
				table1.ScrollTo(0);
				table1.Refresh();
			}));
		}

		List<ActionLog> FilterSearchList(List<ActionLog> items) {
			string text = textBox1.Text;
			// With empty text, or text that StringSearch cannot parse, nothing is filtered.
			if (StringUtil.IsEmpty(text)) {
				return items;
			}
			StringSearch search = StringSearch.Parse(text);
			if (search == null) {
				return items;
			}
			List<ActionLog> result = new List<ActionLog>();
			foreach (ActionLog item in items) {
				// The joined lower-case text is built once per entry and cached on it, so later
				// searches reuse it.
				if (item.SearchableText == null) {
					item.SearchableText = GetSearchableText(item);
				}
				if (search.Search(item.SearchableText)) {
					result.Add(item);
				}
			}
			return result;
		}

		/// <summary>
		/// Joins the action, creation time, IDs and all three parameters with spaces, so one search
		/// term can match any of these fields.
		/// </summary>
		string GetSearchableText(ActionLog a) {
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(a.Action);
			sb.Append(" ");
			sb.Append(a.Created.ToString());
			sb.Append(" ");
			sb.Append(a.FileID);
			sb.Append(" ");
			sb.Append(a.GroupID);
			sb.Append(" ");
			sb.Append(a.Param1);
			sb.Append(" ");
			sb.Append(a.Param2);
			sb.Append(" ");
			sb.Append(a.Param3);
			sb.Append(" ");
			sb.Append(a.ThreadID);
			sb.Append(" ");
			sb.Append(a.UserID);
			return sb.ToString().ToLower();
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.table1 = new NntpApp.controls.TableActionLog();
			this.contextMenu1 = new ContextMenu();
			this.menuItem1 = new MenuItem();
			this.menuItem2 = new MenuItem();
			this.menuItem3 = new MenuItem();
			this.menuItem4 = new MenuItem();
			this.menuItem5 = new MenuItem();
			this.BanUser = new MenuItem();
			this.UndoAllForThisUser = new MenuItem();
			this.menuItem6 = new MenuItem();
			this.menuItem7 = new MenuItem();
			this.comboBox1 = new ComboBox();
			this.label1 = new Label();
			this.label2 = new Label();
			this.textBox1 = new TextBox();
			this.button1 = new Button();
			this.button2 = new Button();
			this.checkBox1 = new CheckBox();
			this.SuspendLayout();
			// 
			// table1
			// 
			this.table1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.table1.BackColor = System.Drawing.SystemColors.Control;
			this.table1.CanChangeSelection = true;
			this.table1.ContextMenu = this.contextMenu1;
			this.table1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.table1.HeaderHeight = 18;
			this.table1.ItemHeight = 16;
			this.table1.Location = new System.Drawing.Point(4, 36);
			this.table1.Name = "table1";
			this.table1.ScrollBarAlwaysVisible = false;
			this.table1.SelectionMode = SelectionMode.MultiExtended;
			this.table1.Size = new System.Drawing.Size(904, 496);
			this.table1.TabIndex = 0;
			this.table1.Sort += new NntpApp.controls.Table<NntpApp.nntp.server.ActionLog>.SortEventHandler(this.View_Sort);
			this.table1.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.server.ActionLog>.ClickItemHandler(this.View_DoubleClickItem);
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.AddRange(new MenuItem[] {
																	this.menuItem1,
																	this.menuItem2,
																	this.menuItem5,
																	this.menuItem3,
																	this.menuItem4,
																	this.UndoAllForThisUser,
																	this.BanUser,
																	this.menuItem6,
																	this.menuItem7});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "Undo";
			this.menuItem1.Click += new EventHandler(this.menuItemUndo_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 1;
			this.menuItem2.Text = "Undo All for selected items";
			this.menuItem2.Click += new EventHandler(this.menuItemUndo_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 3;
			this.menuItem3.Text = "Allow to rename account";
			this.menuItem3.Click += new EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 4;
			this.menuItem4.Text = "Do not allow account to be renamed";
			this.menuItem4.Click += new EventHandler(this.menuItem4_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 2;
			this.menuItem5.Text = "Copy Values to Clipboard";
			// 
			// BanUser
			// 
			this.BanUser.Index = 6;
			this.BanUser.Text = "Ban User";
			this.BanUser.Click += new EventHandler(this.menuItem8_Click);
			// 
			// UndoAllForThisUser
			// 
			this.UndoAllForThisUser.Index = 5;
			this.UndoAllForThisUser.Text = "Undo All for this User";
			this.UndoAllForThisUser.Click += new EventHandler(this.menuItem2_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 7;
			this.menuItem6.Text = "-";
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 8;
			this.menuItem7.Text = "Clear Log";
			this.menuItem7.Click += new EventHandler(this.menuItem6_Click);
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox1.Items.AddRange(new object[] {
														   "<All>",
														   "Button: Download",
														   "Button: Add to download queue",
														   "Button: Post",
														   "Button: Create newsgroup",
														   "Delete High Speed Newsgroup",
														   "Delete Thread",
														   "Delete Posts",
														   "Repair Newsgroup",
														   "Set Password",
														   "Disable User",
														   "Delete User"});
			this.comboBox1.Location = new System.Drawing.Point(48, 8);
			this.comboBox1.MaxDropDownItems = 15;
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(128, 21);
			this.comboBox1.TabIndex = 1;
			this.comboBox1.SelectedIndexChanged += new EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 12);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(36, 23);
			this.label1.TabIndex = 2;
			this.label1.Text = "Type:";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(204, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(52, 23);
			this.label2.TabIndex = 3;
			this.label2.Text = "Find text:";
			// 
			// textBox1
			// 
			this.textBox1.Location = new System.Drawing.Point(260, 8);
			this.textBox1.Name = "textBox1";
			this.textBox1.Size = new System.Drawing.Size(124, 20);
			this.textBox1.TabIndex = 4;
			this.textBox1.TextChanged += new EventHandler(this.textBox1_TextChanged);
			// 
			// button1
			// 
			this.button1.FlatStyle = FlatStyle.System;
			this.button1.Location = new System.Drawing.Point(388, 8);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(48, 23);
			this.button1.TabIndex = 5;
			this.button1.Text = "Reset";
			this.button1.Click += new EventHandler(this.button1_Click);
			// 
			// button2
			// 
			this.button2.FlatStyle = FlatStyle.System;
			this.button2.Location = new System.Drawing.Point(460, 8);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(68, 23);
			this.button2.TabIndex = 6;
			this.button2.Text = "user:";
			this.button2.Click += new EventHandler(this.button2_Click);
			// 
			// checkBox1
			// 
			this.checkBox1.FlatStyle = FlatStyle.System;
			this.checkBox1.Location = new System.Drawing.Point(564, 8);
			this.checkBox1.Name = "checkBox1";
			this.checkBox1.Size = new System.Drawing.Size(208, 24);
			this.checkBox1.TabIndex = 7;
			this.checkBox1.Text = "Show only messages of known users";
			this.checkBox1.CheckedChanged += new EventHandler(this.checkBox1_CheckedChanged);
			// 
			// ActionLogForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(912, 534);
			this.Controls.Add(this.checkBox1);
			this.Controls.Add(this.button2);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.textBox1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.table1);
			this.Name = "ActionLogForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Action Log";
			this.Load += new EventHandler(this.ActionLogForm_Load);
			this.Closed += new EventHandler(this.ActionLogForm_Closed);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Closing releases the form at once, so it cannot be shown again afterwards.
		/// </summary>
		private void ActionLogForm_Closed(object sender, EventArgs e) {
			Dispose();
		}

		/// <summary>
		/// Sends the IDs of all selected rows in one call. If the call succeeds, those entries are
		/// dropped from Items instead of reloading the log; if it throws, Items is left as it was.
		/// </summary>
		void Undo() {
			List<long> ids = new List<long>();
			foreach (ActionLog action in GetSelectedItems()) {
				ids.Add(action.ID);
			}

			try {
				using (RpcClient client = new RpcClient(RpcClient.ServerType.Monitoring)) {
					client.UndoActions(ids);
				}
				List<ActionLog> items = new List<ActionLog>();
				foreach (ActionLog action in Items) {
					if (!ids.Contains(action.ID)) {
						items.Add(action);
					}
				}

				Items = items;

				UpdateList(items);
			} catch (Exception ee) {
				ZalraDorUtil.Error(this, ee);
			}
		}

		/// <summary>
		/// Uses only the first selected row's UserID and then removes every local entry with that
		/// UserID, not just the selected ones.
		/// </summary>
		void UndoAllForUser() {
			ActionLog action = GetSelectedItem();
			if (action == null) {
				return;
			}

			try {
				using (RpcClient client = new RpcClient(RpcClient.ServerType.Monitoring)) {
					client.UndoActionsForUser(action.UserID);
				}
				List<ActionLog> items = new List<ActionLog>();
				foreach (ActionLog action2 in Items) {
					if (action2.UserID != action.UserID) {
						items.Add(action2);
					}
				}

				Items = items;

				UpdateList(items);
			} catch (Exception ee) {
				ZalraDorUtil.Error(this, ee);
			}
		}

		void AllowRename() {
			SetAllowRename(true);
		}

		void DisallowRename() {
			SetAllowRename(false);
		}

		/// <summary>
		/// Works on the first selected row only; nothing happens when no row is selected.
		/// </summary>
		void SetAllowRename(bool allowed) {
			ActionLog action = GetSelectedItem();
			if (action == null) {
				return;
			}

			try {
				using (RpcClient client = new RpcClient(RpcClient.ServerType.Monitoring)) {
					client.SetAllowRename(action.UserID, !allowed);
				}

			} catch (Exception ee) {
				ZalraDorUtil.Error(this, ee);
			}
		}

		ActionLog GetSelectedItem() {
			return table1.GetSelectedItem();
		}

		List<ActionLog> GetSelectedItems() {
			return table1.GetSelectedItems();
		}

		private void View_DoubleClickItem(ActionLog item, int row, string col) {
			if (item == null) {
				return;
			}
			// Puts Param3 in quotes into the search box; the TextChanged handler then re-filters
			// the list.
			if (col == "Search" ) {
				textBox1.Text = "\""+item.Param3+"\"";
			} else {

			
			// Post entries with a thread open that thread in tree view, highlighting the comment
			// whose ID is parsed from Param1 (0 if it does not parse). Group-creation entries open
			// a thread link and return at once.
			if (item.Action == "Create a new group" || item.Action == "Post to a group") {
				
				if (item.ThreadID != 0) {
				

				if (item.Action=="Post to a group") {
					Garnefen garnefen = new Garnefen();
					garnefen.GarnefenID = item.ThreadID;
					garnefen.Title = "";
					garnefen.MessageID = item.ThreadID + "";
					garnefen.HighlightCommentID = StringUtil.ToLong(item.Param1, 0);
					ZalraDorUtil.OpenGarnefen(this,garnefen,nntp.GarnefenView.Tree);
				} else {
				    ZalradorLinkUtil.OpenLink(this,ZalraDorLink.NewThreadLink(item.ThreadID,false).ToString(),false);
					return;
				}

				}

			}

			// Looks up the article by FileID and queues a download task only if the server
			// returned at least one article.
			if (item.Action=="Button: Download") {
				try {
					List<Article> list;
					using (RpcClient client = new RpcClient(RpcClient.ServerType.UsenetNews)) {
						list = client.GetArticles(new long[]{item.FileID});
					}
					if (list.Count >= 1) {
						Article article = list[0];
						string newsgroup = article.Newsgroup;
						Garnefen garnefen = new Garnefen();
						garnefen.Title = "";
						garnefen.Newsgroup = newsgroup;
						garnefen.MessageID = item.ThreadID + "";
						
						NntpApp.task.TaskDownloadOpen downloadTask = new NntpApp.task.TaskDownloadOpen(newsgroup, garnefen,article);
						NntpApp.task.TaskManager.Instance.AddTask(downloadTask);
					}
				
				} catch (Exception ee) {
					ZalraDorUtil.Error(this, ee);
				}
				
			}

			if (item.Action == "Archive URL Visited") {
				try {
					// A failure to open the link is only logged, so a bad Param2 does not
					// interrupt the user.
					chat.ChatUtilWindows.OpenLink(item.Param2);
				} catch (Exception e2) {
					AppLog.Log(e2);
				}
			}
			}

		}

		void Sort(List<ActionLog> items) {
			Sort(items, SortColumn, SortAscending);
		}

		private void menuItemUndo_Click(object sender, EventArgs e) {

			Undo();
		}
		
		/// <summary>
		/// Called by the table when a header is clicked; it stores the new sort so later refreshes
		/// keep it.
		/// </summary>
		private void View_Sort(List<ActionLog> list, string column, bool ascending) {

			SortColumn = column;
			SortAscending = ascending;
			Sort(table1.Items);
			table1.ScrollTo(0);
			table1.SetNoFocus();
			table1.SetNoSelection();
			table1.Refresh();
		}

		/// <summary>
		/// Picks a comparer by column name; for an unknown name the order is left as is. Descending
		/// order is made by reversing the sorted list. For "Level" the direction is flipped first,
		/// so an ascending request ends up reversed.
		/// </summary>
		void Sort(List<ActionLog> items, string a, bool b) {
			if (a == "Level") {
				items.Sort(new ActionLog.SortAction());
			} else if (a == "Run Time") {
				items.Sort(new ActionLog.SortCreated());
			} else if (a == "Result") {
				items.Sort(new ActionLog.SortThreadID());
			} else if (a == "Argument") {
				items.Sort(new ActionLog.SortParam2());
			} else if (a == "Info")  {
				items.Sort(new ActionLog.SortParam1());
			} else if (a == "Thread ID") {
				items.Sort(new ActionLog.SortParam3());
			}
				if (a=="Level") {
					b=!b;
				}

			if (b == false) {
				items.Reverse();
			}
		}

		List<ActionLog> FilterAction(List<ActionLog> items) {
			
			string type = (string) comboBox1.SelectedItem;
				// SelectedItem is null until a type is chosen, which counts the same as "<All>".
				if (type==null || type=="<All>") {return items;}
						List<ActionLog> list = new List<ActionLog>();
						foreach (ActionLog item in items) {
							if (item.Action == type) {
								list.Add(item);
									
								}
								
						}
						return list;
		}

		void menuItem2_Click(object sender, EventArgs e) {
			
			UndoAllForUser();
		}

		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e) {
			UpdateList(Items);
		}

		private void menuItem3_Click(object sender, EventArgs e) {
			AllowRename();
		}

		private void menuItem4_Click(object sender, EventArgs e) {
			DisallowRename();
		}

		private void textBox1_TextChanged(object sender, EventArgs e) {
			UpdateList(Items);
		}

		private void ActionLogForm_Load(object sender, EventArgs e) {
			ThreadUtil.StartThread("ActionLogForm.LoadThread", new ThreadStart(LoadThread));
		}


		void InitColumns() {
			this.table1.CaptureFocus = false;
			// ADD COLUMNS
			Table<ActionLog>.Column col;
			
			// Column names here must match the names checked in Sort and the default SortColumn.
			col = table1.AddDateColumn("Run Time", "Time the action was run on", delegate(ActionLog a) {return NntpUtil.FormatDate(a.Created);}, 100);

			col = table1.AddColumn("Level", "Level of importance", 100);
			col.AddText(delegate(ActionLog a) {return a.Action;});

			col = table1.AddColumn("Result", "Result of the action", 75);
			col.AddText(delegate(ActionLog a) {
				long threadID = a.ThreadID;
				// Entries with no thread (0 or negative) show an empty cell instead of "0".
				if (threadID <= 0) {
					return "";
				}
				return threadID.ToString();
			});

			col = table1.AddColumn("Thread ID", "Thread ID", 100);
			col.AddTextStyle(
			delegate(ActionLog a) {
				string s = a.Param3;
				if (s == null) {s = "";}
                // Each distinct Param3 value gets a stable random color from ColorForUserName, so
                // rows from the same source look alike.
                XTextStyle ts = new XTextStyle(s);
				if (StringUtil.IsNotEmpty(s) ) {
					
					ts.Color = WinUtil.ToXColor(ColorForUserName(s));
				}
				return ts;
			});

			col = table1.AddColumn("Argument", "", 300);
			col.AddImage(
			delegate(ActionLog value) {
				ActionLog a = (ActionLog) value;
				// Only "Add URL Rating" entries get an icon, chosen by the prefix of Param2; any
				// other prefix or action shows none.
				if (a.Action == "Add URL Rating") {
					string arg = a.Param2;
					if (arg.StartsWith("BAD")) {
						return Images.RatingBad;
					} else if (arg.StartsWith("SPAM") || arg.StartsWith("NAV")) {
						return Images.RatingNeutral;
					} else if (arg.StartsWith("GOOD")) {
						return Images.RatingGood;
					}
				}
				return null;
			}
			, 0);
			col.AddTextStyle(
			delegate(ActionLog a) {
				
				string s = a.Param2;

				if (a.Action == "Post to a URL") {
					if (s.StartsWith("GOOD") || s.StartsWith("BAD") || s.StartsWith("NAV") || s.StartsWith("http")) {
						s = s.Substring(2);
					}

					s = s.Replace("http://", "");
					s = s.Replace("https://", "https");
				}
                XTextStyle ts = new XTextStyle(s);
                // Arguments that match the markers in mUserArgs are drawn in dark red.
                if (IsUserAction(a)) {
                    ts.Color = XColor.DarkRed;

				}
				return ts;
			});
			
			col = table1.AddColumn("Info", "", 300);
			col.AddText(delegate(ActionLog a) {
				return a.Param1;
			});

			table1.SetSort(SortColumn, SortAscending);
			table1.LoadConfig("ActionLog.cfg");
			table1.RedirectInputToTextbox = TextControlAdapter.New(textBox1);
		}

		/// <summary>
		/// Only download-button and archive-visit entries are checked. Param2 is lower-cased, so
		/// the markers match whatever the case of the text.
		/// </summary>
		bool IsUserAction(ActionLog a) {
			if (a.Action == "Button: Download"
				|| a.Action == "Archive URL Visited"
				) {
				if (a.Param2 != null) {
						
					string s = a.Param2.ToLower();
					
					if (ContainsAny(s, mUserArgs)) {
						return true;
					}
				}
			}
			return false;
		}

		static string[] mUserArgs = 
			new string[]{
							"zalrador.de",
							"www.zalrador.de",
							"www.zalrador.com",
							"http://zalrador.de",
							"http://www.zalrador.de",
							"http://www.zalrador.com",
							"https://zalrador",
							"https://www.zalrador",
							"zalrador://",
							"www.zalrador"
							};

		/// <summary>
		/// Shared by every instance and kept for the life of the process, so a name keeps its color
		/// across windows.
		/// </summary>
		static Map<string, Color> colors = new Map<string, Color>();
		static Random random = new Random();

		static Color ColorForUserName(string s) {
			// The lock covers both the lookup and the insert, so two callers cannot give one name
			// different colors.
			lock (colors) {
				if (colors.ContainsKey(s)) {
					return colors[s];
				} else {
					Color color = GenerateColor();
					colors[s] = color;
					return color;
				}
			}

		}

		static bool ContainsAny(string s, string[] items) {
			foreach (string item in items) {
				// Plain substring test, so a marker matches anywhere in the string, not just at
				// the start.
				if (s.IndexOf(item) != -1) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Draws up to 1000 random colors and keeps the first whose brightest channel is between 76
		/// and 149. For example, (120, 40, 10) has max 120 and is kept, while (200, 40, 10) is
		/// rejected. If every try fails, the default chat user color is used.
		/// </summary>
		static Color GenerateColor() {
			for (int i = 0; i < 1000; i++) {


				int r = random.Next(256);
				int g = random.Next(256);
				int b = random.Next(256);
				Color color = Color.FromArgb(r,g,b);
				int max = Math.Max(Math.Max(r,g), b);
				if (max < 150 && max > 75) {
					return color;
				}
			}
			return WinUtil.ToColor(chat.ChatUtil.DefaultUserColor);
		}

		private void menuItem6_Click(object sender, EventArgs e) {
			// Deleting happens only after the user confirms; any other answer leaves the log
			// untouched.
			if (MessageBox.Show("Delete all entries of the history?", "ZalraDor", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) {
				return;
			}
			try {
				using(RpcClient client = new RpcClient(RpcClient.ServerType.Monitoring)) {
					client.DeleteActionLog();
				}
				// The local list is emptied only after the server call succeeds.
				Items = new List<ActionLog>();
				UpdateList(Items);
			} catch (Exception ee) {
				ZalraDorUtil.Error(this, ee);
			}
		}

		private void button1_Click(object sender, EventArgs e) {
			// Each change raises its own change event, which refreshes the list; if nothing
			// actually changes, no refresh happens.
			textBox1.Text = "";
			checkBox1.Checked = false;
		}

		private void button2_Click(object sender, EventArgs e) {
			// Prefills the search with the prefix used for user names in the entry parameters.
			textBox1.Text = "user:";
		}

		private void checkBox1_CheckedChanged(object sender, EventArgs e) {
			UpdateList(Items);
		}

		private void menuItem8_Click(object sender, EventArgs e) {
			BanCurrentUser();
		}

		/// <summary>
		/// Bans by Param3 of the first selected row, the same value shown in the "Thread ID"
		/// column.
		/// </summary>
		private void BanCurrentUser() {
			ActionLog item = GetSelectedItem();
			if (item == null) return;
			NntpApp.nntp.chat.ChatUtilWindows.BanUser(item.Param3);
		}

	}
}
