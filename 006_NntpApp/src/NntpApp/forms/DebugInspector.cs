/*
 * Shows live per-class counts of wx objects in a table and compares them with a saved snapshot. A
 * two-second timer drives Tick, which collects fresh debug info into current, drops some classes,
 * re-sorts the list and repaints the table. The Dif columns subtract the snapshot's counts and
 * colour growth dark red. Load first runs one Tick through Show and then starts the timer, and
 * closing the form stops the timer again.
 */
using System;
using System.Collections.Generic;

using System.Windows.Forms;
using System.ComponentModel;
using NntpApp.controls;
using NntpApp.util;

namespace NntpApp.forms
{
public class DebugInspector : Form
{
	/// <summary>
	/// Fires every 2000 ms. That interval is why the Dif column tooltips speak of the last two
	/// seconds.
	/// </summary>
	private Timer t;

	private SplitterWindow splitter;
	private Table<wx.Object.DebugClassInfo> table;

	private Label llA;
	private Label lB;

	private Button refreshButton;
	private Button snapShotButton;
	private Button testButton;
	private CheckBox traceBox;

	/// <summary>
	/// Remembered sort field and direction. Tick replaces table.Items each time, so SortList
	/// reapplies these to every new list.
	/// </summary>
	private string lastChange;
	private bool lastAscending;

	private wx.Object.DebugInfo current;
	private wx.Object.DebugInfo snapshot;

	public DebugInspector()
	{
		current = new wx.Object.DebugInfo();
		snapshot = new wx.Object.DebugInfo();

		InitializeComponent();
		InitTable(table);
		NntpApp.util.WinUtil.InitColors(this);

		Load += DebugInspectorLoad;
	}

	/// <summary>
	/// Each count column gets its own formatter method. The three Dif columns read the snapshot
	/// field at the moment they are drawn.
	/// </summary>
	public void InitTable(Table<wx.Object.DebugClassInfo> table)
	{
		Table<wx.Object.DebugClassInfo>.Column column;
		column = table.AddColumn("Name", "Name des Objekts", 200);
		column.AddText(DebugClassName);

		column = table.AddCountColumn("Reg", "Registrierte wx-Objekte", DebugClassCountRegister, 50);
		column = table.AddCountColumn("Vol", "Volatile wx-Objekte", DebugClassCountVolatile, 50);
		column = table.AddCountColumn("Nat", "Native wx-Objekte", DebugClassCountNative, 50);
		column = table.AddCountColumn("Obj", "Tatsächliche Anzahl .NET-Objekte", DebugClassCountCreations, 50);

		column = table.AddCountColumn("Dif-Reg", "In den letzten zwei Sekunden erzeugte wx-Objekte", DebugClassDifCountRegister, 50);
		column = table.AddCountColumn("Dif-Vol", "In den letzten zwei Sekunden erzeugte volatile wx-Objekte", DebugClassDifCountVolatile, 50);
		column = table.AddCountColumn("Dif-Nat", "In den letzten zwei Sekunden erzeugte native wx-Objekte", DebugClassDifCountNative, 50);

		table.SetSort("Name", true);
		lastChange = "Name";
		lastAscending = false;
	}

	public void InitializeComponent()
	{
		t = new Timer();
		t.Interval = 2000;
		t.Tick += Tick;

		this.llA = new Label();
		this.lB = new Label();
		this.snapShotButton = new Button();
		this.testButton = new Button();
		this.refreshButton = new Button();
		this.traceBox = new CheckBox();

		this.llA.Name = "llA";
		this.llA.Text = "Lebende wx-Objekte:";

		this.lB.Name = "l2";

		this.table = new Table<wx.Object.DebugClassInfo>();
		this.table.Name = "table";
		this.table.wxFontLocked = false;
		this.table.Font = new System.Drawing.Font ("Consolas", 10);
		this.table.Sort += TableSortClasses;

		this.traceBox.Name = "traceBox";
		this.traceBox.Text = "wx-Trace einschalten (verbraucht sehr viel RAM)";
		this.traceBox.CheckedChanged += TraceBoxChanged;

		this.snapShotButton.Name = "snapShotButton";
		this.snapShotButton.Text = "Snapshot";
		this.snapShotButton.Click += SnapShotButtonClick;

		this.testButton.Name = "testButton";
		this.testButton.Text = "Test";
		this.testButton.Click += delegate { new TestForm().Show(); };

		this.refreshButton.Name = "refreshButton";
		this.refreshButton.Text = "Refresh";
		this.refreshButton.Click += RefreshButtonClick;

		this.Controls.Add(llA);
		this.Controls.Add(lB);
		this.Controls.Add(table);
		this.Controls.Add(snapShotButton);
		this.Controls.Add(testButton);
		this.Controls.Add(refreshButton);
		this.Controls.Add(traceBox);
		this.Controls.Add(t);

		Closing += FormClosing;
		this.Name = "DebugInspector";
		this.Size = new System.Drawing.Size(776, 524);
		this.ResumeLayout (false);
		this.PerformLayout();

		Load += Show;
	}

	private void Tick(object obj, EventArgs ev)
	{
		if(table.WxWidgetsControl == null) {
			return;
		}
		current = wx.Object.CollectDebugInfo();
		lB.Text = "" + current.count;
		List<wx.Object.DebugClassInfo> newList = new List<wx.Object.DebugClassInfo>();

		foreach(wx.Object.DebugClassInfo info in current.classes.Values) {
			// Holds null when the class did not exist at snapshot time. Such a class is then
			// always kept if any of its counts is nonzero.
			wx.Object.DebugClassInfo last = (snapshot.classes.ContainsKey(info.name)) ? snapshot.classes[info.name] : null;
			// Drops classes that have no registered, volatile or native objects at all.
			if(info.countRegistered == 0 && info.countVolatile == 0 && info.countNative == 0) {
				continue;
			}
			// Drops classes whose three counts equal the snapshot's; countCreations is not
			// compared. For example, Reg 5/5, Vol 0/0 and Nat 2/2 hides the row. With an empty
			// snapshot, every class with a nonzero count stays.
			if(last != null && info.countRegistered == last.countRegistered && info.countNative == last.countNative && info.countVolatile == last.countVolatile) {
				continue;
			}
			newList.Add(info);
		}
		table.Items = newList;
		SortList(table.Items);
		if(table.WxWidgetsControl == null) {
			return;
		}
		table.Refresh();
	}

	private string DebugClassName(wx.Object.DebugClassInfo item)
	{
		return item.name;
	}

	private XTextStyle DebugClassCountRegister(wx.Object.DebugClassInfo item)
	{
		return new XTextStyle("" + item.countRegistered);
	}

	private XTextStyle DebugClassCountVolatile(wx.Object.DebugClassInfo item)
	{
		return new XTextStyle("" + item.countVolatile);
	}

	private XTextStyle DebugClassCountNative(wx.Object.DebugClassInfo item)
	{
		return new XTextStyle("" + item.countNative);
	}

	private XTextStyle DebugClassCountCreations(wx.Object.DebugClassInfo item)
	{
		return new XTextStyle("" + item.countCreations);
	}

	/// <summary>
	/// A class missing from the snapshot counts as 0 there. For example, 12 registered now against
	/// 9 at the snapshot shows 3 in dark red. Seven against 9 shows -2 in black.
	/// </summary>
	private XTextStyle DebugClassDifCountRegister(wx.Object.DebugClassInfo item)
	{
		int count = 0;

		if(snapshot != null) {
			int xcount = 0;
			if(snapshot.classes.ContainsKey(item.name)) { xcount = snapshot.classes[item.name].countRegistered; }
			count = item.countRegistered - xcount;
		}

		XTextStyle txt = new XTextStyle("" + count);
		if(count > 0) {
			txt.Color = NntpApp.util.XColor.DarkRed;
		}
		else {
			txt.Color = NntpApp.util.XColor.Black;
		}
		return txt;
	}

	private XTextStyle DebugClassDifCountVolatile(wx.Object.DebugClassInfo item)
	{
		int count = 0;

		if(snapshot != null) {
			int xcount = 0;
			if(snapshot.classes.ContainsKey(item.name)) { xcount = snapshot.classes[item.name].countVolatile; }
			count = item.countVolatile - xcount;
		}

		XTextStyle txt = new XTextStyle("" + count);
		if(count > 0) {
			txt.Color = NntpApp.util.XColor.DarkRed;
		}
		else {
			txt.Color = NntpApp.util.XColor.Black;
		}
		return txt;
	}

	private XTextStyle DebugClassDifCountNative(wx.Object.DebugClassInfo item)
	{
		int count = 0;

		if(snapshot != null) {
			int xcount = 0;
			if(snapshot.classes.ContainsKey(item.name)) { xcount = snapshot.classes[item.name].countNative; }
			count = item.countNative - xcount;
		}

		XTextStyle txt = new XTextStyle("" + count);
		if(count > 0) {
			txt.Color = NntpApp.util.XColor.DarkRed;
		}
		else {
			txt.Color = NntpApp.util.XColor.Black;
		}
		return txt;
	}

	private void TableSortClasses(List<wx.Object.DebugClassInfo> list, string field , bool ascending)
	{
		lastChange = field;
		lastAscending = ascending;
		SortList(list);
	}

	/// <summary>
	/// Only "Name" and "Count" have comparers. Any other field keeps the incoming order, which is
	/// still reversed when lastAscending is false.
	/// </summary>
	private void SortList(List<wx.Object.DebugClassInfo> list)
	{
		string name = lastChange;
		if (name == null){ return; }

		bool ascending = lastAscending;
		if (name == "Name"){ list.Sort(new wx.Object.DebugClassInfo.SortName()); }
		if (name == "Count"){ list.Sort(new wx.Object.DebugClassInfo.SortCount()); }

		if (!ascending){ list.Reverse(); }
	}

	/// <summary>
	/// Subscribed to Load before the constructor adds DebugInspectorLoad, so the table is filled
	/// once before the timer starts.
	/// </summary>
	private void Show(object sender, EventArgs e)
	{
		Tick(this, null);
	}

	/// <summary>
	/// Tracing stops the timer, so the table freezes until the box is unchecked, which ends tracing
	/// and restarts the timer.
	/// </summary>
	private void TraceBoxChanged(object sender, EventArgs e)
	{
		if (traceBox.Checked) {
			wx.Object.BeginTraceAll();
			t.Stop();
		}
		else {
			wx.Object.EndTraceAll();
			t.Start();
		}
	}

	private void SnapShotButtonClick(object sender, EventArgs e)
	{
		// The most recently collected info becomes the baseline. The immediate Tick then hides
		// unchanged classes and resets the Dif columns against it.
		snapshot = current;
		Tick(this, null);
	}

	private void RefreshButtonClick(object sender, EventArgs e)
	{
		Tick(t, null);
	}

	private void FormClosing(object sender, CancelEventArgs e)
	{
		t.Stop();
	}

	private void DebugInspectorLoad (object sender, EventArgs e)
	{
		t.Start();
	}
}

}
