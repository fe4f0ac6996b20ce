/*
 * Provides the macOS behaviour behind the shared platform interface: file-system rules, theme
 * colours, resource loading, UI-thread dispatch, launching documents and installers, and power
 * actions. Most members return fixed Mac values or ask the Apple and AppleScript wrappers. The
 * constructor initialises Cocoa before any of them run. Colours and the program version are cached
 * in static fields after the first query.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using wx;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.files;
using NntpApp.nntp.update;
using NntpApp.forms;
using System.Drawing;

namespace NntpApp.util
{
	public class PlatformSpecificMac : PlatformSpecificWX
	{
		private static string programVersion = null;

		public PlatformSpecificMac()
		{
			// Cocoa is initialised first, before the shortcut hook or any Apple call is used.
			Apple.InitCocoa();

			// From here on every shortcut key passes through Handle_TranslateShortcuts.
			ToolStripMenuItem.TranslateShortcutKeys = new ToolStripMenuItem.TranslateShortcutKeysDlg( Handle_TranslateShortcuts );
		}

		public override string Name
		{
			get
			{
				return "MacOS";
			}
		}

		public override bool IsUnix
		{
			get
			{
				return false;
			}
		}

		public override bool IsMac
		{
			get
			{
				return true;
			}
		}

		public override bool IsGUI
		{
			get
			{
				return true;
			}
		}

		public override bool SupportWebbrowser
		{
			get
			{
				return true;
			}
		}

		public override bool IsRarSupport
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Returns true when the directory already exists or was created. It returns false for a
		/// null path, an unmounted volume, or any exception.
		/// </summary>
		public override bool CreateDirectory( string path )
		{
			try
			{
				if ( path == null ) {
					return false;
				}

				if ( !Directory.Exists(path) ) {
					// For "/Volumes/Disk/a", tokens are "", "Volumes", "Disk", "a", so the volume
					// root checked is "/Volumes/Disk". A path with no separator throws on
					// tokens[1] and ends in the catch.
					string[] tokens = path.Split(Path.DirectorySeparatorChar);
					if ( tokens[1].Equals("Volumes")) {
						string volumePath = Path.DirectorySeparatorChar + tokens[1] + 
						Path.DirectorySeparatorChar + tokens[2];
						if ( !Directory.Exists(volumePath) ) {
							// Volume is not mounted, we can't create directories there.
							return false;
						}
					}

					Directory.CreateDirectory( path );
					return true;
				}

				return true;
			} catch {}
			return false;
		}

        public override System.Drawing.Color GetMenuHilightColor()
        {
			return wx.Apple.GetThemeBrushAsColor(ThemeBrush.MenuActive).Color;
        }

		/// <summary>
		/// Hides or shows the whole wx application rather than one window. Errors are logged and
		/// not rethrown.
		/// </summary>
		public override void SetMinimizedToTray( bool minimize )
		{
			try
			{
				if ( minimize ) {
					Application.WxWidgetsApplication.Visible = false;
				} else {
					Application.WxWidgetsApplication.Visible = true;
					Application.WxWidgetsApplication.BringToFront();
					WinUtil.MainWindow.RestoreWindowState();
				}
			} catch( Exception x ) {
				AppLog.Log( "MinimizeToTray", x );
			}
		}

		public override IFileSystemWatcher CreateFileSystemWatcher()
		{
			return new MyFileSystemWatcher();
		}

		public override int AdjustTableColumnWidth( int originalWidth )
		{
			// Widths are scaled by 1.3 and truncated, so 100 becomes 130 and 15 becomes 19.
			return ( int ) ( originalWidth * 1.3 );
		}

		public override bool IgnoreFile( string name )
		{
			return base.IgnoreFile( name ) || name.EndsWith( ".DS_Store" );
		}

		public override object GetObjectFromResource(Type type, string name)
		{
			// The resource stream is named after the type's full name plus ".resources", and name
			// picks one entry's raw bytes from it.
			MyResourceReader rr = new MyResourceReader(type.Assembly.GetManifestResourceStream(type + ".resources"));
			StreamingContext c = 
				new StreamingContext(StreamingContextStates.File | StreamingContextStates.Persistence);
			BinaryFormatter bf = 
				new BinaryFormatter(null, c);

			// The binder controls which types the serialized bytes are resolved to during
			// Deserialize.
			bf.Binder = new MySystemDrawingBinder();

			byte[] img;
			rr.GetResourceData(name, out img);
			object o = bf.Deserialize(new MemoryStream(img));	
			return o;
		}

		private static Color sTextHighlightColor = Color.Empty;
		private static Color sTextHighlightColorInactive = Color.Empty;

		public override Color GetTextHighlightColor( bool active )
		{
			// Color.Empty marks the cache as not filled, so both colours are computed on the first
			// call only.
			if ( sTextHighlightColor == Color.Empty ) {
				Colour c = SystemSettings.GetColour( SystemColour.Highlight );
				sTextHighlightColor = Color.FromArgb( c.Red, c.Green, c.Blue );

				// Weighted grey (weights sum to 254): pure blue (0,0,255) gives 29*255/255 = 29.
				int gray = ( c.Red*76 + c.Green*149 + c.Blue*29 ) / 255;
				sTextHighlightColorInactive = Color.FromArgb( gray, gray, gray );
			}

			return active ? sTextHighlightColor : sTextHighlightColorInactive;
		}

		private static Color sListItemBackgroundColorSelected = Color.Empty;
		public override Color GetListItemHighlightColor( bool active )
		{
			if ( sListItemBackgroundColorSelected == Color.Empty ) {
				Colour c = Apple.GetThemeBrushAsColor( ThemeBrush.ListSelection );
				sListItemBackgroundColorSelected = Color.FromArgb( c.Red, c.Green, c.Blue );
			}
			return sListItemBackgroundColorSelected;
		}

		protected override IImageViewer CreateImageViewer()
		{
			return new ImageViewer();
		}

		public override int GetMaximumFilenameLength()
		{
			return 255;
		}

		public virtual long GetDelayedSaveWait( long maxWait )
		{
			// Caps the wait at 500: maxWait 2000 gives 500, and 200 gives 200.
			return Math.Min( 500, maxWait );
		}

		public override ProgramVariant GetProgramVariant()
		{
			return ProgramVariant.OSX;
		}

		public override string GetSetupFileExtension()
		{
			return ".dmg";
		}

		public override string GetProgramVersion()
		{
			if ( programVersion == null ) {
				programVersion = Apple.GetApplicationVersion();
			}

			return programVersion;
		}

	    public override string GetVLCPath()
	    {
	        string p = Apple.GetApplicationPathByIdentifier("org.videolan.vlc");
	        return p;
	    }

        public override ProcessStartInfo CreateStartInfoToOpenDocumentWithApp(string url, string app, string args)
	    {
            ProcessStartInfo St = new ProcessStartInfo();
	        St.FileName = "open";
            // Builds: open -a "app" "url", plus " --args " and args when args is not null. Only
            // app and url are escaped; args is appended as given.
            St.Arguments = " -a \"" + EscapeArgument(app) + "\" \"" + EscapeArgument(url) + "\"" + 
                (args == null ? String.Empty : " --args " + args);
	        return St;
	    }

		private static string EscapeArgument( string value )
		{
			if ( value == null ) {
				return value;
			}
			// Backslashes are doubled before quotes are escaped, otherwise the backslash added for
			// a quote would be doubled too. a"b\ becomes a\"b\\.
			return value.Replace( "\\", "\\\\" ).Replace( "\"", "\\\"" );
		}

		public Keys Handle_TranslateShortcuts( Keys inKey )
		{
			// Delete is delivered as Back; every other key passes through unchanged.
			if ( inKey == Keys.Delete ) {
				return Keys.Back;
			}
			return inKey;
		}

		/// <summary>
		/// Invoke blocks until the code has run on the start form's thread. Without a start form,
		/// the method throws instead of running the code.
		/// </summary>
		public override void ExecuteInMainThreadWait( ThreadStart code )
		{
			Form mainForm = Application.WxWidgetsApplication.StartForm;
			if ( mainForm != null ) {
				mainForm.Invoke( code );
			} else {
				throw new Exception( "cannot ExecuteInMainThreadWait because there is no control to invoke on." );
			}
		}

		public override void ExecuteInMainThreadNoWait( ThreadStart code )
		{
			Form mainForm = Application.WxWidgetsApplication.StartForm;
			if ( mainForm != null ) {
				// BeginInvoke only queues the code and returns at once; the same exception text is
				// used when there is no form.
				mainForm.BeginInvoke( code );
			} else {
				throw new Exception( "cannot ExecuteInMainThreadWait because there is no control to invoke on." );
			}
		}

		public override void InstallSetup( string setupPath )
		{
			// A .dmg is handed to the update application via AppleScript, with the setup path and
			// the directory two levels above Program.AppPath as arguments. Any other file is
			// opened with "open".
			if ( setupPath.EndsWith( ".dmg" ) ) {
				AppleScriptResult ret = AppleScript.Run(
					new string[] {
						"tell application (\":update.app\" as Unicode text)",
						"activate",
						"ignoring application responses",
						"update({0},{1})",
						"end ignoring",
						"end tell" },
					new string[] {
						setupPath,
						System.IO.Path.GetDirectoryName(System.IO.Path.GetDirectoryName( Program.AppPath ) ) } );

				// A non-zero AppleScript error is only logged; the method still goes on to clear
				// the close confirmation.
				if(ret.Error != 0){
					AppLog.Log("PlatformSpecific.InstallSetup failed: "+ret.Result+" ("+ret.Error+")");
				}

			} else {
				Process App = new Process();
				App.EnableRaisingEvents = false;
				App.StartInfo.FileName = "open";
				App.StartInfo.Arguments = "\"" + EscapeArgument( setupPath ) + "\"";
				App.Start();
			}
			// Cleared so that closing the main window for the update skips the confirmation
			// prompt.
			WinUtil.MainWindow.CloseConfirmation = false;
		}

		public override void Shutdown( ShutdownMode mode )
		{
			// ShutdownComputer maps to "shut down"; every other mode, including SleepComputer,
			// ends as "sleep".
			string action = "sleep";
			switch(mode){
			case ShutdownMode.ShutdownComputer:
				action = "shut down";
				break;
			case ShutdownMode.SleepComputer:
				action = "sleep";
				break;
			}
			AppleScriptResult ret = AppleScript.Run(
				new string[] { "tell application \"Finder\" ", action, "end tell" },
				new string[] { action } );
		}

        public override string GetMacAddress()
        {
            return wx.Apple.GetPrimaryMACAddress();
        }

        public override string GetUserSpecificEntropyData()
        {
            return MD5Util.GetMD5String(Environment.GetEnvironmentVariable("USER"));
        }

        private static string Convert( byte[] data )
        {
            Int32 length = data.Length;

            Char[] chars = new Char[ length ];

            for ( Int32 i = 0 ;
                  i < length ;
                  ++i )
            {
                chars[ i ] = ( Char )( ( data[ i ] ^ 0xFF ) & 0xFF );
            }

            return new String( chars );
        }
    }
}
