/*
 * Runs a background thread that, once per wall-clock minute, finds the enabled scheduled actions
 * whose time matches and runs them through Invoke on ZalraDor.forms.ZalraDorForm.Instance. Times
 * are compared as hour*100+minute, so 14:07 becomes 1407. Init starts the thread once, and DoStop
 * ends it by setting stopRequested and interrupting the thread. Minutes that passed while the loop
 * was busy are replayed in order before the current one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.util;
using NntpApp.nntp;

namespace NntpApp.nntp.scheduler {

    /// <summary>
    /// Checks every minute if there are scheduled actions to be performed.
    /// </summary>
    public class SchedulerTimer {
        static public SchedulerTimer Instance = new SchedulerTimer();

        /// <summary>
        /// Last handled minute as hour*100+minute, or -1 before the first pass of Run.
        /// </summary>
        private int lastMinute = -1;
        /// <summary>
        /// Start of the last handled minute, used to catch up minutes that passed while actions ran.
        /// </summary>
        private DateTime lastTime = DateTime.MinValue;
        private bool isRunning = false;
        private bool stopRequested = false;
        private Thread thread = null;

        private delegate void RunActionHandler(SchedulerAction a);

        private SchedulerTimer() {
        }

        /// <summary>
        /// Init timer.
        /// </summary>
        public void Init() {
            // The lock together with isRunning keeps repeated Init calls from starting a second
            // thread.
            lock (this) {
                if (!isRunning) {
                    isRunning = true;
                    stopRequested = false;
                    thread = ThreadUtil.StartThread("Scheduler.Timer", new ThreadStart(Run), new ThreadStop(DoStop));
                }
            }
        }

        private void Run() {
            while (!stopRequested) {
                try {
                    DateTime dt = DateTime.Now;
                    int now = dt.Hour * 100 + dt.Minute;
                    // While it is still the same minute, the loop polls again every 5 s. Each
                    // minute is therefore handled once and at most about 5 s late.
                    if (now == lastMinute) {
                        Thread.Sleep(5 * 1000);
                        continue;
                    }
                    DateTime minute = new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, 0);
                    // The first minute seen is only recorded and not checked, so actions due in
                    // the minute the timer starts are not run.
                    if (lastMinute == -1) {
                        lastMinute = now;
                        lastTime = minute;
                        continue;
                    }
                    lastMinute = now;
                    // Catch-up example: with lastTime 14:05 and minute 14:08, this checks 1406 and
                    // 1407, then 1408 is checked below. Stepping DateTime values carries across
                    // midnight. If the clock moved back, the loop runs zero times.
                    for (DateTime t = lastTime.AddMinutes(1); t < minute; t = t.AddMinutes(1)) {
                        CheckActions(t.Hour * 100 + t.Minute);
                    }
                    lastTime = minute;
                    CheckActions(now);
                } catch (ThreadAbortException) {
                    continue;
                } catch (Exception ex) {
                    AppLog.Log("Scheduler.Timer", ex);
                    continue;
                }
            }
        }

        private void DoStop(Thread ti) {
            stopRequested = true;
            // Interrupting the thread raises an exception if it is sleeping. That exception is
            // caught in Run, and the while condition then ends the loop.
            ti.Interrupt();
        }

        private void CheckActions(int now) {
            if (!AppConfig.Instance.GetSchedulerEnabled()) {
                return;
            }

            // The list is re-read from AppConfig on every check, so changes saved in SchedulerForm
            // apply from the next checked minute.
            List<SchedulerAction> actions = AppConfig.Instance.GetSchedulerActions();
            foreach (SchedulerAction a in actions) {
                if (a.Enabled && (a.Time == now)) {
                    try {
                        // Invoke is synchronous, so the timer waits for each action to finish, and
                        // a long action delays later checks, which the catch-up loop in Run
                        // replays. A failure in one action is logged and the remaining actions
                        // still run.
                        ZalraDor.forms.ZalraDorForm.Instance.Invoke(new RunActionHandler(RunAction), new object[] { a });
                    } catch (Exception ex) {
                        AppLog.Log("Scheduler.Timer.Invoke " + a.Action, ex);
                    }
                }
            }
        }

        private void RunAction(SchedulerAction a) {
            try {
                a.Run();
            } catch (Exception ex) {
                AppLog.Log("Scheduler.Timer.SchedulerAction " + a.Action, ex);
            }
        }

    }
}
