/*
 * Subclass of the ZalraDor hooks whose SetImages override only calls the base version, changing
 * nothing.
 */
using System.Timers;
using System.Windows.Forms;
using Microsoft.Win32;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.web;

namespace ZalraDor
{
	public class AppSpecificZalraDorMacOS : AppSpecificZalraDor
	{
		public AppSpecificZalraDorMacOS()
		{
		}

		public override void SetImages()
		{
			base.SetImages();
		}
	}
}
