/*
 * Callback for a given ServerType; every handler must assign both out parameters, server and port.
 */
using NntpApp.nntp.server;

namespace NntpApp.nntp {
	public delegate void GetRpcServerForTypeHandler(RpcClient.ServerType serverType, out string server, out int port);
}
