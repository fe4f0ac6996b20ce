using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using NntpApp.nntp;

namespace NntpApp.util
{
	public static class NetworkUtil
	{
		/// <summary>
		/// This machine's IPv4 address on its network (the first working interface that is not
		/// the loopback), as text; null when there is none.
		/// </summary>
		public static string GetIPAddress()
		{
			try {
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces()) {
					if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
						continue;
					foreach (UnicastIPAddressInformation ua in ni.GetIPProperties().UnicastAddresses) {
						if (ua.Address.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ua.Address))
							return ua.Address.ToString();
					}
				}
			} catch (Exception e) {
				AppLog.Log("NetworkUtil.GetIPAddress", e);
			}
			return null;
		}
	}
}
