using System;

namespace NntpApp.util.bass {
	/// <summary>
	/// Holds a BassErrorCode in a private field; no other members are declared.
	/// </summary>
	public class BassException : Exception {
		private BassErrorCode _Code;
	}
}
