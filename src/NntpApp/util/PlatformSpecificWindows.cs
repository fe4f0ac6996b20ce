using System;
using System.Diagnostics;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.audio;

namespace NntpApp.util {
	/// <summary>
	/// The platform class of the Windows Forms program. On Windows the calls into Windows go to
	/// WindowsWinUtilImplementation; without user32 (Mono on Linux) to DummyWinUtilImplementation.
	/// </summary>
	public class PlatformSpecificWindows : PlatformSpecificNntpApp {
		public PlatformSpecificWindows() : base() {
			CreateAudioPlayer = delegate { return new AudioPlayerBass(); };
		}

		protected override IWinUtilImplementation CreateWinUtilImplementation() {
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
				return new WindowsWinUtilImplementation();
			return new DummyWinUtilImplementation();
		}

		protected override IImageViewer CreateImageViewer() {
			return new NntpApp.forms.ImageViewer();
		}

		/// <summary>
		/// Runs a downloaded setup of a new version; the program is closed without asking.
		/// </summary>
		public override void InstallSetup(string setupPath) {
			Process.Start(setupPath);
			WinUtil.MainWindow.CloseConfirmation = false;
		}

		/// <summary>
		/// Starts the core and the audio player, then shows the main window until it is closed;
		/// without a display the program serves its web interface until it is told to end.
		/// </summary>
		public override void StartApplication() {
			base.StartApplication();

			ProgramUtil.Try(delegate {
				CreateAudioPlayer();
			});

			if (IsGUI) {
				Application.EnableVisualStyles();
				Application.Run(AppSpecific.Instance.CreateMainForm());
			} else {
				Program.RunWebGUI();
			}
		}
	}
}
