using System;
using NntpApp.util;

namespace NntpApp.nntp.scheduler {
	/// <summary>
	/// One entry of the scheduler: at Time (HHMM, e.g. 2330 for 23:30) the action is run if it
	/// is enabled. The SchedulerTimer checks the entries once a minute.
	/// </summary>
	public class SchedulerAction {
		#region Actions
		public const string ACTION_LOGOFF = "exit";
		public const string ACTION_SHUTDOWN = "off";
		public const string ACTION_REBOOT = "reboot";
		public const string ACTION_STANDBY = "standby";
		public const string ACTION_HIBERNATE = "hibernate";

		/// <summary>
		/// The actions that AppCommands.RunSchedulerAction carries out, in the order the edit form
		/// lists them (reboot is only the older commands' action).
		/// </summary>
		public static readonly string[] Actions = new string[] {
			ACTION_LOGOFF, ACTION_SHUTDOWN, ACTION_STANDBY, ACTION_HIBERNATE
		};
		#endregion

		private static readonly XResource local = new XResource("NntpApp.nntp.scheduler.res.SchedulerAction");

		public int Time;
		public string Action;
		public bool Enabled = true;

		/// <summary>The action's name in the user's language.</summary>
		public static string LocalizeAction(string action) {
			return local.GetString(action);
		}

		/// <summary>Runs the action through the application's commands.</summary>
		public void Run() {
			AppLog.Log("Scheduler: running " + Action + " set for " + SchedulerUtil.FormatTime(Time));
			AppCommands.Instance.RunSchedulerAction(this);
		}
	}
}
