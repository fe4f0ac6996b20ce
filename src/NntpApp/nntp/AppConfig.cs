using System;

namespace NntpApp.nntp {
	public class AppConfig {
		public static AppConfig Instance;
	}
}
