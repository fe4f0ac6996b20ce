using System;

namespace NntpApp.util
{
	/// <summary>
	/// A failed MCI command: the error text Windows gives for the status code, and the code.
	/// </summary>
	public class MCIException : Exception
	{
		private int statusCode;

		public MCIException(string message, int statusCode)
			: base(message)
		{
			this.statusCode = statusCode;
		}
	}
}
