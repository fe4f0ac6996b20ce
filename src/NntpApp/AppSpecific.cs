using System;

namespace NntpApp {
	public class AppSpecific {
		public static AppSpecific Instance;
	}
}
