using System;

namespace NntpApp.task {
	public class TaskManager {
	}
}
