using System;

namespace NntpApp.nntp.server {
	public class Partner {
		public static Partner Instance;
	}
}
