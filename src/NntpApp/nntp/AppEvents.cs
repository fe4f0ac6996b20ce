using System;

namespace NntpApp.nntp {
	public static class AppEvents {
	}
}
