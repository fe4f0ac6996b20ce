using System;

namespace NntpApp.nntp.scheduler {
	public class SchedulerUtil {
	}
}
