/*
 * Callback that receives the server name and port of a failed connection.
 */
namespace NntpApp.nntp {
	public delegate void RpcServerConnectFailedHandler(string server, int port);
}
