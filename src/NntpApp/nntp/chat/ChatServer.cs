namespace NntpApp.nntp.chat
{
	/// <summary>
	/// Names of the chat calls of the service that are made on the raw call stream.
	/// </summary>
	public class ChatServer
	{
		public const string CMDNAME_SENDTOUSER = "ChatSendFile";
	}
}
