/*
 * Supplies the Mac OS X behaviour behind the PlatformSpecific base: fixed capability flags and
 * values, highlight colours read from wx system settings, and launching, installing and shutting
 * down through /usr/bin/open and AppleScript run against Finder. The program version and the
 * highlight colours are worked out on first use and then kept in static fields. Calls meant for
 * the UI thread are handed to the start form of the wx-based Windows Forms application, so that
 * form must exist first. DWrite passes a string through ProtectedData and then a byte-wise XOR
 * with 255, and DRead undoes these steps in reverse order.
 */
using System;
using wx;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using NntpApp.nntp;
using System.Diagnostics;
using NntpApp.forms;
using System.Security.Cryptography;
using NntpApp.nntp.update;

namespace NntpApp.util
{
	//--------------------------------------------------------
	public class PlatformSpecificMac : PlatformSpecific
	{
		//========================================================

		public PlatformSpecificMac()
		{
		}

		//========================================================

		public override String Name
		{
			get { return "Mac-OS-X-"; }
		}

		public override bool IsUnix
		{
			get { return false; }
		}

		public override bool IsMac
		{
			get { return true; }
		}

		public override bool IsGUI
		{
			get { return true; }
		}

		/// <summary>
		/// Filled on the first GetProgramVersion call; null means it has not been read yet.
		/// </summary>
		static String Version = null;

		/// <summary>
		/// Black marks the cache as unfilled, so if the system highlight really is black the lookup
		/// repeats on every call.
		/// </summary>
		private static XColor highlightColor = XColor.Black;
		private static XColor highlightColor2;

		public override XColor GetTextHighlightColor(bool active)
		{
			if (highlightColor == XColor.Black)
			{
				Colour highlight = SystemSettings.GetColour(SystemColour.HIGHLIGHTTEXT);
				highlightColor = XColor.FromArgb((int)highlight.Red, (int)highlight.Green, (int)highlight.Blue);
				// The weights add up to 254, so pure white gives 254, not 255; a pure blue
				// highlight (0,0,255) gives 255*29/255 = 29, a dark grey.
				int avg2 = (highlight.Red * 76 + highlight.Green * 149 + highlight.Blue * 29) / 255; // weighted avg.
				highlightColor2 = XColor.FromArgb(avg2, avg2, avg2);
			}
			return active ? highlightColor : highlightColor2;
		}


		public override void GetTextHighlightColors(XColor textColor, bool active, out XColor bgHighlightColor, out XColor textHighlightColor)
		{
			// The text keeps its own colour; only the background depends on whether the view is
			// active.
			textHighlightColor = textColor;
			bgHighlightColor = GetTextHighlightColor(active);
		}

		public override nntp.IImageViewer CreateImageViewer()
		{
			return new ImageViewer();
		}

		public override int GetMaximumFilenameLength()
		{
			return 255;
		}

		public override bool SupportWebbrowser
		{
			get { return true; }
		}

		public override bool IsRarSupport
		{
			get { return true; }
		}

		public virtual long GetDelayedSaveWait(long maxWait)
		{		// time in millis  (@darwin improve performance for save)
			// maxWait 2000 gives 500, and maxWait 200 gives 200.
			return Math.Min(500L, maxWait);
		}

		public override ProgramVariant GetProgramVariant()
		{
			return ProgramVariant.MacOSX;
		}

		public override string GetSetupFileExtension()
		{
			return ".dmg";
		}

		public override string GetProgramVersion()
		{
			if (Version == null)
			{
				Version = Apple.GetApplicationVersion();
			}

			return Version;
		}

		public override string GetVLCPath()
		{
			return Apple.GetApplicationPathByIdentifier("org.videolan.vlc");
		}

		public override ProcessStartInfo CreateStartInfoToOpenDocumentWithApp(String url, String app, String args)
		{
			ProcessStartInfo processStartInfo = new ProcessStartInfo();
			processStartInfo.FileName = @"/usr/bin/open";
			// Double quotes in the url become %22 so they cannot end the quoted -u argument, and a
			// null url yields an empty quoted value; args, when given, follow --args. For example,
			// app VLC with url a"b and no args gives -a "VLC" -u "a%22b".
			processStartInfo.Arguments = @"-a """ + app + @""" -u """ + (url == null ? null : url.Replace("\"", "%22")) + @""" "
				+ (args != null ? @" --args " + args : "");
			return processStartInfo;
		}

		public override void ExecuteInMainThreadWait(ThreadStart code)
		{
			Form startForm = System.Windows.Forms.Application.WxWidgetsApplication.StartForm;
			if (startForm != null)
			{
				// Invoke blocks until the code has run on the form's thread; without a start form
				// the call throws instead of running the code on the caller's thread.
				startForm.Invoke(code);
			}
			else
			{
				throw new Exception("No form to invoke");
			}
		}

		public override void ExecuteInMainThreadNoWait(ThreadStart code)
		{
			Form startForm = System.Windows.Forms.Application.WxWidgetsApplication.StartForm;
			if (startForm != null)
			{
				startForm.BeginInvoke(code);
			}
			else
			{
				throw new Exception("No form to invoke");
			}
			return;
		}

		/// <summary>
		/// The script replaces the contents of the application folder with the disk image
		/// files, then quits the running app, so close confirmation is switched off afterwards.
		/// </summary>
		public override void InstallSetup(String setupPath)
		{
			// The second array holds the disk image path and the folder two levels above
			// Program.AppPath, matching the order of the {0} and {1} placeholders in the last
			// script line.
			AppleScriptResult result = AppleScript.Run(
				new string[]
				{
					"on install_up_dmg(dmg_path, app_path)",
					"	tell application \"Finder\"",
					"	    set currentFolder to POSIX file dmg_path as string",
					"	    if not (exists currentFolder) then",
					"	        display dialog \"Please use Upgrade in the Application Menu\" buttons {\"Ok\"} with icon 2",
					"	    else",
					"	        set wp to POSIX file app_path as string",
					"	        try",
					"	            mount volume currentFolder",
					"	            delete (files in folder wp)",
					"			    select (files in folder currentFolder)",
					"			    duplicate result to folder wp with replacing",
					"			    eject (path to mounted volume from currentFolder as alias)",
					"			    open wp",
					"				delay 2 -- Wait that finder really mounts the dmg!",
					"				quit -- Kill this app because it will be replaced",
					"	        on error message",
					"	            display dialog message buttons {\"OK\"} with icon 0",
					"	        end try",
					"	    end if",
					"	end tell",
					"end install_up_dmg",
					"install_up_dmg(r\"{0}\", r\"{1}\")"
				},
				new string[]
				{
					setupPath,
					Path.GetDirectoryName(Path.GetDirectoryName(Program.AppPath))
				});

			if (result.Error != 0)
			{
				// A non-zero Error is only logged; the method then carries on as if the install
				// had started.
				AppLog.Log("\"" + result.Result + "\"" + " " + result.Error + "" + ")");
			}

			ZalraDor.Instance.CloseConfirmation = false;
		}

		public override void Shutdown(ShutdownMode mode)
		{
			string rebootCode = "restart";
			// Only ShutdownMode.Shutdown maps to shutting down; every other mode restarts.
			switch (mode)
			{
				case ShutdownMode.Shutdown:
					{
						rebootCode = "shut down";
						break;
					}

				default:
					{
						rebootCode = "restart";
						break;
					}
			}

			// The chosen command becomes the middle line of a Finder tell block, and the result is
			// not checked.
			AppleScriptResult result = AppleScript.Run(
				new string[]
				{
					"tell application \"Finder\"",
					rebootCode,
					"end tell"
				},
				new string[] { rebootCode });
		}

		protected override String DWrite(String str)
		{
			// Encrypts the UTF-8 bytes for the current user; GetStr then turns each resulting byte
			// into one char.
			byte[] encodedPassword = ProtectedData.Protect(
				UTF8Encoding.UTF8.GetBytes(str), null, DataProtectionScope.CurrentUser);

			return GetStr(encodedPassword);
		}

		protected override String DRead(String str)
		{
			// GetInverted reverses GetStr before Unprotect runs, so the input must come from
			// DWrite under the same user.
			byte[] bytes = ProtectedData.Unprotect(GetInverted(str), null, DataProtectionScope.CurrentUser);

			return UTF8Encoding.UTF8.GetString(bytes);

		}

		private static byte[] GetInverted(string a)
		{
			int l = a.Length;
			byte[] res = new byte[l];
			for (int i = 0; i < l; ++i)
			{
				res[i] = (byte)(((int)a[i]) ^ 255);
			}
			return res;
		}



		public override String GetMacAddress()
		{
			return Apple.GetPrimaryMACAddress();
		}

		private static string GetStr(byte[] a)
		{
			int l = a.Length;
			char[] res = new char[l];
			for (int i = 0; i < l; ++i)
			{
				// Each byte XOR 255 becomes one char in 0..255, so byte 0x01 gives char 0xFE;
				// GetInverted applies the same XOR to get the byte back.
				res[i] = (char)(((int)a[i]) ^ 255);
				res[i] &= (char)255;
			}
			return new string(res);
		}

	}
}
