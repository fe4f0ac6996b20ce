using System;

namespace NntpApp.util.bass {
	/// <summary>
	/// Holds a BassErrorCode in a private field; the message is the code's name.
	/// </summary>
	public class BassException : Exception {
		private BassErrorCode _Code;

		public BassException(BassErrorCode code) : base(Bass.GetErrorDescription(code)) {
			_Code = code;
		}
	}
}
