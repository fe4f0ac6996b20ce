/*
 * Holds tuning values with defaults for speed parameters and for the minimum-speed, send and
 * receive timeouts in seconds.
 */
namespace NntpApp.nntp.server
{
	public class RpcNntpConfig
	{
		public int AdjustSpeedParam=50;
		public int MinSpeedParam=10;
		public int MinSpeedTimeoutSeconds=120;
		public int SendTimeoutSeconds=10;
		public int ReceiveTimeoutSeconds=10;
	}
}
