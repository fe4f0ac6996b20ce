using System;

namespace NntpApp {
	public static class Program {
	}
}
