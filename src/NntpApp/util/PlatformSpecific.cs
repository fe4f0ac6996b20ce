using System;

namespace NntpApp.util {
	public abstract class PlatformSpecific {
		public static PlatformSpecific Instance;
	}
}
