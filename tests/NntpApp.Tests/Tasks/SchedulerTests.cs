using System;
using System.Collections.Generic;
using NntpApp.nntp.scheduler;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Scheduler times: typed as "HH:MM" (or "HHMM"), kept as HHMM numbers; anything else is
	/// no time (-1).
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
	}
}
