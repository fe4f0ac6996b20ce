using System;
using System.Collections.Generic;
using System.Reflection;
using NntpApp.nntp;
using NntpApp.nntp.scheduler;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Scheduler times: typed as "HH:MM" (or "HHMM"), kept as HHMM numbers; anything else is
	/// no time (-1). The timer fires a saved action in its minute only.
	/// </summary>
	public class SchedulerTests
	{
		[Theory]
		[InlineData("23:30", 2330)]
		[InlineData("7:05", 705)]
		[InlineData("0000", 0)]
		[InlineData(" 1259 ", 1259)]
		[InlineData("24:00", -1)]
		[InlineData("12:60", -1)]
		[InlineData("12:5", -1)]
		[InlineData("noon", -1)]
		[InlineData("", -1)]
		public void ParseTimeReadsTimesOfDay(string text, int time)
		{
			Assert.Equal(time, SchedulerUtil.ParseTime(text));
		}

		[Fact]
		public void TimesFormatAndSortByTimeOfDay()
		{
			Assert.Equal("07:05", SchedulerUtil.FormatTime(705));
			List<SchedulerAction> actions = new List<SchedulerAction>();
			foreach (int t in new[] { 2300, 5, 1200 }) {
				SchedulerAction a = new SchedulerAction();
				a.Time = t;
				actions.Add(a);
			}
			SchedulerUtil.Sort(actions);
			Assert.Equal(new[] { 5, 1200, 2300 }, actions.ConvertAll(a => a.Time).ToArray());
		}

		/// <summary>
		/// In the running program, the scheduler timer's minute check (what its thread runs at
		/// each new minute; private, so reached by reflection) runs a saved standby action, which
		/// opens the countdown (closed at once, so nothing shuts down), at the action's minute and
		/// not a minute before. The minute is twelve hours off, so the live timer never meets it.
		/// </summary>
		[Fact]
		public void ActionRunsAtItsMinuteAndNotBefore()
		{
			List<string> before = null, due = null;
			JobsWindow.Run(new string[0], main => {
				DateTime at = DateTime.Now.AddHours(12);
				SchedulerAction action = new SchedulerAction();
				action.Time = at.Hour * 100 + at.Minute;
				action.Action = SchedulerAction.ACTION_STANDBY;
				AppConfig.Instance.SetSchedulerEnabled(true);
				AppConfig.Instance.SetSchedulerActions(new List<SchedulerAction> { action });
				MethodInfo check = typeof(SchedulerTimer).GetMethod("CheckActions", BindingFlags.NonPublic | BindingFlags.Instance);
				try {
					DateTime early = at.AddMinutes(-1);
					before = JobsWindow.Open(() => check.Invoke(SchedulerTimer.Instance, new object[] { early.Hour * 100 + early.Minute }));
					due = JobsWindow.Open(() => check.Invoke(SchedulerTimer.Instance, new object[] { action.Time }));
				} finally {
					AppConfig.Instance.SetSchedulerEnabled(false);
					AppConfig.Instance.SetSchedulerActions(new List<SchedulerAction>());
				}
			});
			Assert.Empty(before);
			Assert.Equal(new[] { "ShutdownCountDownForm" }, due);
		}
	}
}
