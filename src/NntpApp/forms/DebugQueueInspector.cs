/*
 * Samples the CPU time of each thread in the current process and shows it in a table that updates
 * itself. A thread-pool timer fires every 100 ms. It records each OS thread's processor-time delta
 * since the previous sample, turns the deltas into shares of their sum and publishes a fresh list.
 * A UI timer fires every second and hands the latest published list to the table under the same
 * lock, so the table never sees a list that is still being filled. Both timers stop when the form
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.controls;
using NntpApp.forms;

namespace NntpApp.forms {
  /// <summary>
  /// One table row. It holds the OS thread and the managed Thread matched to it (null when none was
  /// found), its latest CPU delta and its share of the sample. It also holds the processor time
  /// read last time, which the next sample subtracts against.
  /// </summary>
  public class ThreadStat {
    public ProcessThread pt;
    public Thread    thread;      
    public double    percentage;
    public TimeSpan  lastCPUTime;
    public TimeSpan  usedTime;

    public ThreadStat(ProcessThread pt, Thread thread) {
      this.pt     = pt;
      this.thread = thread;
    }    
  }
  
  public class DebugQueueInspector : Form {
    System.Timers.Timer statisticsTimer = new System.Timers.Timer();

    private NntpApp.controls.Table<ThreadStat> table;
    List<ThreadStat> items = new List<ThreadStat>();
    Object syncObject = new Object();
    /// <summary>
    /// Kept across samples and keyed by OS thread id, so each thread's lastCPUTime survives from
    /// one tick to the next. items holds only the threads present in the latest sample.
    /// </summary>
    Dictionary<int, ThreadStat> threadStats = new Dictionary<int, ThreadStat>();

    void statisticsTimerElapsed(Object sender, System.Timers.ElapsedEventArgs args) {
      Process       process = Process.GetCurrentProcess();
      ProcessThreadCollection previousThreadCollection = process.Threads;
      TimeSpan totalUsedTime = new TimeSpan();
      
      List<ThreadStat> newItems = new List<ThreadStat>();
      
      foreach (ProcessThread pt in previousThreadCollection) {      
      
        if (!threadStats.ContainsKey(pt.Id)) {
          threadStats.Add(pt.Id, new ThreadStat(pt, ThreadUtil.FindThread(pt.Id)));
        }                
        ThreadStat threadStat = threadStats[pt.Id];
        threadStat.pt = pt;
        threadStat.usedTime = threadStat.lastCPUTime - pt.TotalProcessorTime;
        threadStat.lastCPUTime = pt.TotalProcessorTime;
        totalUsedTime = totalUsedTime + threadStat.usedTime;
      }
      
      
      // A second pass is needed because every percentage divides by the total, which is only
      // complete after the first loop. For example, deltas of 30 ms and 10 ms give 75 and 25.
      foreach (ProcessThread pt in previousThreadCollection) {                        
        ThreadStat threadStat = threadStats[pt.Id];
        newItems.Add(threadStat);
        threadStat.percentage = threadStat.usedTime.TotalMilliseconds * 100 / totalUsedTime.TotalMilliseconds;
      }
      
      // The list is replaced rather than edited, so the reference that refreshTimer_Tick reads
      // always points to a finished list.
      lock(syncObject) {
        items = newItems;
      }      
    }
    
    public DebugQueueInspector() {
      //      
      // Build the form
      //
      InitializeComponent();
      WinUtil.InitColors(this);
      
      //
      // Start the statistics timer
      //
      statisticsTimer.Interval = 100;      
      statisticsTimer.Elapsed += new  System.Timers.ElapsedEventHandler(statisticsTimerElapsed);
      statisticsTimer.Enabled = true;
      statisticsTimer.Start();
      // refreshTimer is only created inside InitializeComponent, so that call must come before
      // this line.
      refreshTimer.Start();
      this.FormClosed += delegate {
        refreshTimer.Stop();
        statisticsTimer.Stop();
        statisticsTimer.Dispose();
      };
    }  
    /// <summary>
    /// The ID column shows the OS id, followed by the managed thread's name in parentheses when a
    /// thread was matched. Rows start sorted by id.
    /// </summary>
    public void InitTable(Table<ThreadStat> table) {
      table.AddColumn("id", "ID", 200)
        .AddText(delegate(ThreadStat t) {
          String name = "" + t.pt.Id;
          if (t.thread != null) {
            name = name + " (" + t.thread.Name + ")";
          }
          return name;
        });
    
      
    
      table.AddCountColumn("percentage", "Perc", delegate(ThreadStat t) { 
        XTextStyle textStyle = new  XTextStyle();
        textStyle.Text = "" + t.percentage;
        return textStyle;
      }, 50);
      
      table.AddColumn("priority", "priority", 100)
        .AddText(delegate(ThreadStat t) {
          return "" + t.pt.PriorityLevel;
        });
      table.SetSort("id", true);
    }
    
    public void InitializeComponent() {
      this.table = new NntpApp.controls.Table<ThreadStat>();
      // 
      // table
      // 
      this.table.Name = "table";
      this.table.Font = new System.Drawing.Font(@"Lucida Console", 10F);   
      // 
      // refreshTimer
      // 
      this.refreshTimer = new System.Windows.Forms.Timer();
      this.refreshTimer.Interval = 1000;
      this.refreshTimer.Tick += new System.EventHandler(this.refreshTimer_Tick);
             
      this.Controls.Add(this.table);
      this.Name = "DebugQueueInspector";
      this.Size = new System.Drawing.Size(776, 524);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    
    System.Windows.Forms.Timer refreshTimer;

    void refreshTimer_Tick(object o, EventArgs a) {
      lock(syncObject) {
        table.Items = items;
      }
      table.Refresh();
    }
  }
}
