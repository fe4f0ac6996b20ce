using System;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// An error reported by the service for one call (its error code and text), or a broken
	/// exchange with it.
	/// </summary>
	public class RpcException : Exception
	{
		#region Fields
		private int errorCode;
		#endregion

		#region Constructor
		public RpcException(string message) : this(0, message)
		{
		}

		public RpcException(int errorCode, string message) : base(message)
		{
			this.errorCode = errorCode;
		}

		public RpcException(string message, Exception inner) : base(message, inner)
		{
		}
		#endregion

		#region Properties
		public int ErrorCode {
			get { return errorCode; }
		}
		#endregion
	}

	/// <summary>
	/// The service could not be reached at all.
	/// </summary>
	public class RpcConnectException : RpcException
	{
		public RpcConnectException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}
