/*
 * Shows information message boxes, but only under the Windows or Mac GUI. Show appears once: the
 * boolean "FlatrateInfo" setting in AppConfig remembers that it was seen. ShowNotAvailable appears
 * on every call.
 */
using System;
using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.util;
using NntpApp.forms;

namespace NntpApp.nntp.server
{
	public class FlatrateInfo
	{
		private static XResource	resource = new XResource("win/Nntp/FlatrateInfo$");

		private FlatrateInfo()
		{
		}

		public static void Show()
		{
			if (PlatformSpecific.Instance.IsWindowsGUI || PlatformSpecific.Instance.IsMacGUI)
			{
				if (!hasSeen()) 
				{
					MessageBox.Show(ZalraDor.Instance, resource[ "zalrador"] + "\n\n" + resource.TranslateAppName(resource[ "TheAccess"], false), resource.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);			
					// MessageBox.Show is modal, so the flag is set only after the user closes the
					// box, and later calls skip it.
					SetSeen();
				}				
			}
		}
		
		public static void ShowNotAvailable()
		{
			if (PlatformSpecific.Instance.IsWindowsGUI || PlatformSpecific.Instance.IsMacGUI)
			{
				MessageBox.Show(ZalraDor.Instance, resource[ "itunfort"] + "\n\n" + resource[ "navyuldo"], resource.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);			
			}
		}

		private static Boolean hasSeen()
		{
			return AppConfig.Instance.GetBool("FlatrateInfo", false);
		}

		public static void SetSeen()
		{
			AppConfig.Instance.SetBool("FlatrateInfo", true);
		}
	}
}
