using System;

namespace NntpApp.nntp.scheduler {
	public class SchedulerAction {
	}
}
