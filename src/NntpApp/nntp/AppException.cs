using System;

namespace NntpApp.nntp {
	/// <summary>
	/// An error of the program with its code (see ErrorCode), raised through AppEvents.Error.
	/// </summary>
	public class AppException : Exception {
		public readonly ErrorCode Code;

		public AppException(ErrorCode code, string message) : base(message) {
			Code = code;
		}
	}
}
