using System;

namespace NntpApp.nntp {
	public abstract class AppCommands {
		public static AppCommands Instance;
	}
}
