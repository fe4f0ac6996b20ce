using System;
using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.controls.tablelayer
{
	public static class LayerTimers
	{
		/// <summary>
		/// Count of subscribed handlers; the timer runs only while it is above zero.
		/// </summary>
		public static int clients;
		public static Timer Timer;

		public static void AddClient(EventHandler tickHandler)
		{
			if (LayerTimers.Timer == null)
			{
				LayerTimers.Timer = new Timer();
				// Slower tick on Mac; both rates drive the waiting bar animation.
#if WXWIDGETS
				LayerTimers.Timer.Interval = (double)(PlatformSpecific.Instance.IsMac ? 400 : 200);
#else
				LayerTimers.Timer.Interval = PlatformSpecific.Instance.IsMac ? 400 : 200;
#endif
			}
			LayerTimers.Timer.Tick += tickHandler;
			LayerTimers.clients++;
			if (LayerTimers.clients == 1)
			{
				// Enabled only on the first client and only if the setting allows; later clients
				// leave the state unchanged.
				LayerTimers.Timer.Enabled = Settings.FireTableLayerTimers;
			}
		}

		public static void RemoveClient(EventHandler tickHandler)
		{
			// Assumes AddClient ran before, since Timer is created only there.
			LayerTimers.Timer.Tick -= tickHandler;
			LayerTimers.clients--;
			if (LayerTimers.clients == 0)
			{
				LayerTimers.Timer.Enabled = false;
			}
		}
	}
}
