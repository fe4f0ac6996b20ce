using System;
using Microsoft.Win32;

namespace NntpApp.nntp.audio
{
	/// <summary>
	/// Whether Windows Media Player is installed, by its control's class in the registry.
	/// </summary>
	public static class MediaPlayerRegCheck
	{
		private const string PlayerClassKey = @"CLSID\{6BF52A52-394A-11d3-B153-00C04F79FAA6}";

		public static bool IsMediaPlayerInstalled()
		{
			try
			{
				using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(PlayerClassKey))
				{
					return key != null;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
