using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.audio;
using NntpApp.nntp.rar;

namespace NntpApp.util {
	/// <summary>
	/// What differs between the systems the program runs on. PlatformSpecificNntpApp and its
	/// subclass for each system fill it in; Instance is set once at the start.
	/// </summary>
	public abstract class PlatformSpecific {
		#region variables
		public static PlatformSpecific	Instance;

		/// <summary>
		/// The command line as one string (see Program.GetCommandLineParam).
		/// </summary>
		public static string			cmdline = "";

		/// <summary>
		/// Makes the program's audio player; set by the platform class.
		/// </summary>
		public Func<AudioPlayer>		CreateAudioPlayer = delegate { return new AudioPlayerEmpty(); };
		#endregion

		#region start
		public virtual void BootstrapFramework(string[] args) {
			cmdline = Program.GetCommandLineParam(args);
		}

		public virtual void RunApplication(string[] args) {
			BootstrapFramework(args);
		}

		protected abstract IWinUtilImplementation CreateWinUtilImplementation();
		#endregion

		#region system
		public virtual bool IsWindows {
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		public virtual bool IsMac {
			get { return false; }
		}

		public virtual bool IsMacOrUnix {
			get { return IsMac || !IsWindows; }
		}

		/// <summary>
		/// A window is shown when the system has a display: always on Windows, elsewhere when
		/// DISPLAY is set. Without one the program serves its web interface only.
		/// </summary>
		public virtual bool IsGUI {
			get { return IsWindows || IsMac || StringUtil.IsNotEmpty(Environment.GetEnvironmentVariable("DISPLAY")); }
		}

		/// <summary>
		/// The window is made with Windows Forms (on any system but the Mac's wx layer).
		/// </summary>
		public virtual bool IsWindowsGUI {
			get { return IsGUI && !IsMac; }
		}

		public virtual bool IsMacGUI {
			get { return IsGUI && IsMac; }
		}

		public virtual bool SupportWebbrowser {
			get { return IsWindows; }
		}

		public virtual bool IsRarSupport {
			get { return true; }
		}

		public virtual string GetProgramVersion() {
			return NntpAppVersion.Version;
		}

		public virtual ProgramVariant GetProgramVariant() {
			return IsWindows ? (Environment.Is64BitOperatingSystem ? ProgramVariant.OS_Windows64 : ProgramVariant.OS_Windows) : ProgramVariant.OS_Linux;
		}

		public static string GetProgramVariantDescription(ProgramVariant variant) {
			switch (variant) {
				case ProgramVariant.NotSet: return "-";
				case ProgramVariant.OS_Windows: return "Windows";
				case ProgramVariant.OS_Windows64: return "Windows 64 bit";
				case ProgramVariant.WindowsWK: return "Windows WK";
				case ProgramVariant.OS_Mac: return "Mac";
				case ProgramVariant.OSX: return "Mac OS X";
				case ProgramVariant.MacOSX: return "Mac OS X";
				case ProgramVariant.OS_Linux: return "Linux";
				case ProgramVariant.LinuxKDE: return "Linux KDE";
				case ProgramVariant.LinuxGnome: return "Linux Gnome";
				case ProgramVariant.LinuxIntel: return "Linux Intel";
				case ProgramVariant.LinuxPowerPc: return "Linux PowerPC";
				case ProgramVariant.FreeBsdKDE: return "FreeBSD KDE";
				case ProgramVariant.FreeBsdGnome: return "FreeBSD Gnome";
				case ProgramVariant.FreeBsdIntel: return "FreeBSD Intel";
				case ProgramVariant.FreeBsdPower: return "FreeBSD PowerPC";
				case ProgramVariant.Light: return "Light";
			}
			return variant.ToString();
		}

		/// <summary>
		/// The folder of the VLC player, or null when it is not installed: the folder in the
		/// registry on Windows, else the first folder of PATH that holds vlc.
		/// </summary>
		public virtual string GetVLCPath() {
			try {
				if (IsWindows) {
					using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VideoLAN\VLC")) {
						if (key != null)
							return key.GetValue("InstallDir") as string;
					}
					return null;
				}
				string path = Environment.GetEnvironmentVariable("PATH");
				if (path != null) {
					foreach (string dir in path.Split(Path.PathSeparator)) {
						if (dir.Length > 0 && File.Exists(Path.Combine(dir, "vlc")))
							return Path.Combine(dir, "vlc");
					}
				}
			} catch (Exception ex) {
				AppLog.Log("GetVLCPath", ex);
			}
			return null;
		}

		public virtual ProcessStartInfo CreateStartInfoToOpenDocumentWithApp(string url, string app, string args) {
			if (IsWindows && Directory.Exists(app))
				app = Path.Combine(app, "vlc.exe");
			ProcessStartInfo info = new ProcessStartInfo();
			info.FileName = app;
			info.Arguments = "\"" + url + "\"" + (args == null ? String.Empty : " " + args);
			info.UseShellExecute = false;
			return info;
		}

		/// <summary>
		/// Milliseconds a delayed save waits for more changes before it writes the file.
		/// </summary>
		public virtual int GetDelayedSaveWait(DelayedSaveFile file) {
			return file == DelayedSaveFile.ConfigFile ? 1000 : 5000;
		}

		/// <summary>
		/// The password of the account, kept with the settings.
		/// </summary>
		public virtual string GetPassword() {
			return AppConfig.Instance.GetPassword();
		}

		/// <summary>
		/// Keeps the password of the account with the settings.
		/// </summary>
		public virtual void SetUser(string password) {
			AppConfig.Instance.SetLogin(AppConfig.Instance.GetLogin(), password);
		}

		/// <summary>
		/// Runs a downloaded setup of a new version.
		/// </summary>
		public abstract void InstallSetup(string setupPath);

		/// <summary>
		/// Shuts the computer down, or lets it hibernate or sleep; Exit does nothing here.
		/// </summary>
		public virtual void Shutdown(ShutdownMode mode) {
			string file, args;
			switch (mode) {
				case ShutdownMode.Shutdown:
					file = IsWindows ? "shutdown" : "systemctl";
					args = IsWindows ? "/s /t 0" : "poweroff";
					break;
				case ShutdownMode.Hibernate:
					file = IsWindows ? "shutdown" : "systemctl";
					args = IsWindows ? "/h" : "hibernate";
					break;
				case ShutdownMode.Standby:
					file = IsWindows ? "rundll32.exe" : "systemctl";
					args = IsWindows ? "powrprof.dll,SetSuspendState 0,1,0" : "suspend";
					break;
				default:
					return;
			}
			AppLog.Log("Shutdown: " + file + " " + args);
			Process.Start(file, args);
		}
		#endregion

		#region colors
		public virtual Color GetTextHighlightColor(bool active) {
			return active ? SystemColors.Highlight : SystemColors.ControlDark;
		}
		#endregion

		#region objects
		public IImageViewer GetImageViewer() {
			return CreateImageViewer();
		}

		protected abstract IImageViewer CreateImageViewer();

		public virtual Unrar GetUnrarImplementation() {
			return new Unrar();
		}
		#endregion

		#region threads
		/// <summary>
		/// Runs code on the thread of the main window and waits for it; without a window (or on
		/// that thread) it runs directly.
		/// </summary>
		public virtual void ExecuteInMainThreadWait(ThreadStart code) {
			Form form = GetMainForm();
			if (form != null && form.InvokeRequired)
				form.Invoke(code);
			else
				code();
		}

		/// <summary>
		/// Queues code on the thread of the main window and returns at once; without a window it
		/// runs directly.
		/// </summary>
		public virtual void ExecuteInMainThreadNoWait(ThreadStart code) {
			Form form = GetMainForm();
			if (form != null && form.IsHandleCreated)
				form.BeginInvoke(code);
			else
				code();
		}

		private static Form GetMainForm() {
			FormCollection forms = Application.OpenForms;
			return forms.Count > 0 ? forms[0] : null;
		}
		#endregion
	}
}
