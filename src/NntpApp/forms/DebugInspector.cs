using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.util;

namespace NntpApp.forms
{
#if WXWIDGETS
	/// <summary>
	/// Diagnostic window listing native wrapper object counts per class, refreshed every two
	/// seconds while visible, with deltas against the last snapshot.
	/// </summary>
	public class DebugInspector : Form
	{
		Timer timer;
		SplitterWindow splitter;
		Table<wx.Object.DebugClassInfo> table;
		Label labelNumObjects;
		Label valueNumObjects;
		Button takeSnapshot;
		Button dump;
		Button refresh;
		CheckBox logEnable;

		wx.Object.DebugInfo current = new wx.Object.DebugInfo();
		wx.Object.DebugInfo snapshot = new wx.Object.DebugInfo();
		string sort;
		bool sortDown;

		public DebugInspector()
		{
			InitializeComponent();
			InitTable(table);
			WinUtil.InitColors(this);

			Load += delegate(object sender, EventArgs e)
				{
					timer.Start();
				};
		}

		public void InitTable(Table<wx.Object.DebugClassInfo> table)
		{
			Table<wx.Object.DebugClassInfo>.Column col = table.AddColumn("name", "Class", 200);
			col.AddText(new Table<wx.Object.DebugClassInfo>.GetText(col_name));

			int w = 70;

			col = table.AddCountColumn("count", "Weak-reg",
							new Table<wx.Object.DebugClassInfo>.GetTextStyle(col_count),
							w);
			col = table.AddCountColumn("counthard", "Hard-reg",
							new Table<wx.Object.DebugClassInfo>.GetTextStyle(col_counthard),
							w);
			col = table.AddCountColumn("countv", "Volatile",
							new Table<wx.Object.DebugClassInfo>.GetTextStyle(col_countVolatile),
							w);
			col = table.AddCountColumn("countn", "Native",
							new Table<wx.Object.DebugClassInfo>.GetTextStyle(col_countNative),
							w);

			col = table.AddCountColumn("creations", "Creations",
							new Table<wx.Object.DebugClassInfo>.GetTextStyle(col_countCreations),
							w);
			// This shares the sort key "creations" with the column above, so both columns report
			// the same key to the sort handler.
			col = table.AddCountColumn("creations", "Disposals",
							new Table<wx.Object.DebugClassInfo>.GetTextStyle(col_countDisposals),
							w);

			col = table.AddCountColumn("diff", "∂Registered",
							new Table<wx.Object.DebugClassInfo>.GetTextStyle(col_diff),
							w);
			col = table.AddCountColumn("diffv", "∂Volatile",
							new Table<wx.Object.DebugClassInfo>.GetTextStyle(col_diffVolatile),
							w);
			col = table.AddCountColumn("diffn", "∂Native",
							new Table<wx.Object.DebugClassInfo>.GetTextStyle(col_diffNative),
							w);

			// The table shows name order while sort and sortDown are set to "count" and false, so
			// the first refresh reorders rows by count.
			table.SetSort("name", true);
			this.sort = "count";
			this.sortDown = false;
		}

		public void InitializeComponent()
		{
			timer = new Timer();
			timer.Interval = 2000;
			timer.Tick += new EventHandler(timer_Tick);

			labelNumObjects = new Label();
			valueNumObjects = new Label();

			table = new Table<wx.Object.DebugClassInfo>();

			takeSnapshot = new Button();
			dump = new Button();
			refresh = new Button();
			logEnable = new CheckBox();

			// ------------------------------------------------------------
			// labelNumObjects
			// ------------------------------------------------------------

			labelNumObjects.Name = "labelNumObjects";
			labelNumObjects.Text = "Number of registered wrapper objects:";

			// ------------------------------------------------------------
			// valueNumObjects
			// ------------------------------------------------------------
			valueNumObjects.Name = "valueNumObjects";

			// ------------------------------------------------------------
			// table
			// ------------------------------------------------------------
			table.Name = "table";
			table.Font = new Font("Arial", 10f);
			table.Sort += new Table<wx.Object.DebugClassInfo>.SortEventHandler(table_Sort);

			// ------------------------------------------------------------
			// logEnable
			// ------------------------------------------------------------

			logEnable.Name = "logEnable";
			logEnable.Text = "Log memory alloc/dealloc";
			logEnable.CheckedChanged += delegate(object sender, EventArgs e)
				{
					if (logEnable.Checked)
					{
						wx.Object.BeginTraceAll();
						timer.Stop();
					}
					else
					{
						wx.Object.EndTraceAll();
						timer.Start();
					}
				};

			// ------------------------------------------------------------
			// takeSnapshot
			// ------------------------------------------------------------
			takeSnapshot.Name = "takeSnapshot";
			takeSnapshot.Text = "Take Snapshot";
			takeSnapshot.Click +=delegate(object sender, EventArgs e)
				{
					snapshot = current;
					timer_Tick(this, null);
				};

			// ------------------------------------------------------------
			// dump
			// ------------------------------------------------------------
			dump.Name = "dump";
			dump.Text = "WX Dump";
			dump.Click += delegate(object sender, EventArgs e)
				{
				};

			// ------------------------------------------------------------
			// refresh
			// ------------------------------------------------------------
			refresh.Name = "refresh";
			refresh.Text = "Refresh";
			refresh.Click += delegate(object sender, EventArgs e)
				{
					timer_Tick(timer, null);
				};

			// ------------------------------------------------------------
			// window
			// ------------------------------------------------------------
			Controls.Add(labelNumObjects);
			Controls.Add(valueNumObjects);
			Controls.Add(table);
			
			Controls.Add(takeSnapshot);
			Controls.Add(dump);
			Controls.Add(refresh);
			Controls.Add(logEnable);
			
			Controls.Add(timer);

			Closing += delegate(object sender, System.ComponentModel.CancelEventArgs e)
				{
					timer.Stop();
				};

			Name = "DebugInspector";
			Size = new System.Drawing.Size(776, 524);

			ResumeLayout(false);
			PerformLayout();

			Load += new EventHandler(delegate(object sender, EventArgs e) { timer_Tick(this, null); });
		}

		/// <summary>
		/// Skips all work until the table has a native control, since refreshing before then has
		/// nothing to draw on.
		/// </summary>
		void timer_Tick(object sender, EventArgs e)
		{
			if (table.WxWidgetsControl == null)
				return;

			current = wx.Object.CollectDebugInfo(true);

			valueNumObjects.Text = string.Format("{0} ({1})", current.count, current.countZombies);

			var items = new List<wx.Object.DebugClassInfo>();

			foreach (var kv in current.classes)
			{
				wx.Object.DebugClassInfo info = kv.Value;
				// Classes absent from the snapshot get a null baseline, so a class that is new
				// since the snapshot is always listed.
				wx.Object.DebugClassInfo old = (!snapshot.classes.ContainsKey(info.name))? null : snapshot.classes[info.name];

				// Classes with no live objects of any kind are hidden.
				if (info.countRegistered == 0 &&
					info.countHardRegistered == 0 &&
					info.countVolatile == 0 &&
					info.countNative == 0)
				{
					continue;
				}

				// Hard-registered counts are not compared, so a class whose only change is in that
				// count stays hidden.
				if (old != null &&
					info.countRegistered == old.countRegistered &&
					info.countNative == old.countNative &&
					info.countVolatile == old.countVolatile)
				{
					continue;
				}

				items.Add(info);
			}

			table.Items = items;
			Sort(table.Items);

			// The native control is checked again before Refresh, as the window may have been torn
			// down during the update.
			if (table.WxWidgetsControl == null)
				return;

			table.Refresh();
		}


		string col_name(wx.Object.DebugClassInfo item)
		{
			return item.name;
		}

		XTextStyle col_count(wx.Object.DebugClassInfo item)
		{
			return new XTextStyle(string.Format("{0}{1}", item.countRegistered, (item.countWeakZombies <= 0)?string.Empty:" (" + item.countWeakZombies + ")"));
		}

		XTextStyle col_counthard(wx.Object.DebugClassInfo item)
		{
			return new XTextStyle(string.Format("{0}", item.countHardRegistered));
		}

		XTextStyle col_countVolatile(wx.Object.DebugClassInfo item)
		{
			return new XTextStyle(string.Format("{0}", item.countVolatile));
		}

		XTextStyle col_countNative(wx.Object.DebugClassInfo item)
		{
			return new XTextStyle(string.Format("{0}", item.countNative));
		}

		XTextStyle col_countCreations(wx.Object.DebugClassInfo item)
		{
			return new XTextStyle(string.Format("{0}", item.countCreations));
		}

		XTextStyle col_countDisposals(wx.Object.DebugClassInfo item)
		{
			return new XTextStyle(string.Format("{0}", item.countDisposals));
		}

		/// <summary>
		/// Shows registered objects gained since the snapshot; for example 12 now against 9 in the
		/// snapshot shows 3 in dark red, while 0 or a loss shows in black.
		/// </summary>
		XTextStyle col_diff(wx.Object.DebugClassInfo item)
		{
			int d = 0;

			if (snapshot != null)
			{
				int a = 0;

				if (snapshot.classes.ContainsKey(item.name))
					a = snapshot.classes[item.name].countRegistered;

				d = item.countRegistered - a;
			}

			XTextStyle t = new XTextStyle(string.Format("{0}", d));

			if (d > 0)
				t.Color = XColor.DarkRed;
			else
				t.Color = XColor.Black;

			return t;
		}

		XTextStyle col_diffVolatile(wx.Object.DebugClassInfo item)
		{
			int d = 0;

			if (snapshot != null)
			{
				int a = 0;

				if (snapshot.classes.ContainsKey(item.name))
					a = snapshot.classes[item.name].countVolatile;

				d = item.countVolatile - a;
			}

			XTextStyle t = new XTextStyle(string.Format("{0}", d));

			if (d > 0)
				t.Color = XColor.DarkRed;
			else
				t.Color = XColor.Black;

			return t;
		}

		XTextStyle col_diffNative(wx.Object.DebugClassInfo item)
		{
			int d = 0;

			if (snapshot != null)
			{
				int a = 0;

				if (snapshot.classes.ContainsKey(item.name))
					a = snapshot.classes[item.name].countNative;

				d = item.countNative - a;
			}

			XTextStyle t = new XTextStyle(string.Format("{0}", d));

			if (d > 0)
				t.Color = XColor.DarkRed;
			else
				t.Color = XColor.Black;
			
			return t;
		}

		void table_Sort(List<wx.Object.DebugClassInfo> list, string column, bool down)
		{
			this.sort = column;
			this.sortDown = down;
			Sort(list);
		}

		/// <summary>
		/// Only "name" and "count" have comparers; any other column keeps the current order but is
		/// still reversed when sortDown is false.
		/// </summary>
		void Sort(List<wx.Object.DebugClassInfo> list)
		{
			if (sort == null)
				return;

			switch (sort)
			{
			case "name":
				list.Sort(new wx.Object.DebugClassInfo.SortName());
				break;
				
			case "count":
				list.Sort(new wx.Object.DebugClassInfo.SortCount());
				break;
			}

			// The comparers sort ascending, so sortDown false reverses to descending.
			if (!sortDown)
				list.Reverse();
		}

		static EventHandler mn;
	}
#endif
}
