/*
 * Windows Forms platform layer that bootstraps logging, settings, configuration and resources,
 * runs the application, and supplies tray handling, colours and overridable hooks.
 * BootstrapFramework must run before RunApplication, since later steps use the settings, partner,
 * paths and log writers it sets up. RunApplication either hands the command line to the app
 * controller or starts the GUI, and on the GUI path it always runs ExitApplication and stops
 * threads at the end.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.tracking;
using NntpApp.util;
using Color = System.Drawing.Color;

namespace NntpApp.util {
    public abstract partial class PlatformSpecificNntpApp : PlatformSpecific {
        public static new PlatformSpecificNntpApp	Instance {
            // The 'as' cast yields null when the registered platform instance is not of this type.
            get { return PlatformSpecific.Instance as PlatformSpecificNntpApp; }
        }

        /// <summary>
        /// Set only by SetMinimizedToTray, and true while the main form is hidden behind the tray
        /// icon.
        /// </summary>
        protected bool	isMinimizedInTray;

        public PlatformSpecificNntpApp() : base() {
        }


        #region tray

        public virtual bool			IsMinimizedInTray {
            get { return isMinimizedInTray; }
        }

        public virtual void SetMinimizedToTray(bool minimize) {
            try {
                NotifyIcon		icon = WinUtil.MainWindow.TrayIcon;

				// Minimizing shows the tray icon when one exists, hides the main form and records
				// the state.
				if (minimize) {
                    if (icon != null)
                        icon.Visible = true;
                    WinUtil.MainWindow.GetForm().Visible = false;
					isMinimizedInTray = true;
				} else {
					if (icon != null)
						icon.Visible = false;
					// The form is shown and its window state restored only if this method hid it;
					// otherwise restoring just hides the icon.
					if (IsMinimizedInTray) {
						isMinimizedInTray = false;
						WinUtil.MainWindow.GetForm().Visible = true;
						WinUtil.MainWindow.RestoreWindowState();
                    }
                }
            } catch (Exception exception) {
                // Failures are logged and swallowed, so callers never see an exception from this
                // method.
                AppLog.Log("MinimizeToTray", exception);
            }
        }

        #endregion tray

        #region application setup

        public override void BootstrapFramework(string[] args) {
            base.BootstrapFramework(args);

            AppLog.Log("bootstrapping...(PlatformSpecific.BootstrapFramework)");
            ProgramUtil.Try(
// step 1     
                delegate() {
				    WinUtil.Implementation = CreateWinUtilImplementation();
			    },
			    delegate() {
				    // Unhandled exceptions on the UI thread and in the app domain are routed to
				    // Program's handlers before settings and configuration load.
				    Application.ThreadException += Program.Application_ThreadException;
				    AppDomain.CurrentDomain.UnhandledException += Program.CurrentDomain_UnhandledException;
				},
// step 2		    
			    delegate() {
				    // Defaults come from the parsed command line held by the base class, and they
				    // must exist before Settings.Language and Settings.LogToConsole are read
				    // below.
				    AppSpecific.Instance.SetDefaultSettings(cmdline);	// default settings
				    AppLog.Trace("lang", "Settings.Language= " + Settings.Language);
			    },
			    delegate() {
				    AppSpecific.Instance.InitPartner();
			    },
			    delegate() {
				    Program.AppPath = Application.StartupPath;
				    AppLog.Log("Program.AppPath=" + Program.AppPath);


				    // The configuration folder is the user's application-data folder joined with
				    // the partner's app name, so InitPartner has to run first; the file log
				    // log.txt is written there.
				    Program.CfgPath = new DirectoryInfo(
					    Path.Combine(
						    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
						    Partner.Instance.GetAppNameLink())).FullName;

				    // init Logging...
				    AppLog.Writers.Add(new AppLogWriterToFile(Path.Combine(Program.CfgPath, "log.txt")));
                    if (Settings.LogToConsole)
					    AppLog.Writers.Add(new AppLogWriterToConsole(true));
			    }
		    );

            ProgramUtil.Try(
// step 3
                delegate() {
				    string		version = PlatformSpecific.Instance.GetProgramVersion();
				    AppLog.Log("Application version: " + version);
				    AppLog.Log("VLC is installed in: " + PlatformSpecific.Instance.GetVLCPath());
			    },
			    delegate() {
                    AppSpecific.Instance.InitConfig();
			    },
			    Program.SetLanguage,
			    delegate() {
				    LinkFactory.Instance = AppSpecific.Instance.CreateLinkFactory();
			    },
			    delegate() {
				    ResourceData.Initialize();
				    XResourceLoader.Initialize();
				}
            );
        }

        /// <summary>
        /// for windows FormsApp
        /// </summary>
        /// <param name="args"></param>
        public override void RunApplication(string[] args) {
            base.RunApplication(args);

            // handle application command line
            if (AppSpecific.Instance.InitAppController(PlatformSpecific.cmdline)) {
                return;
            } else {
                ProgramUtil.Try(
                    delegate() {
                        Program.SetAdminPermissions(AppConfig.Instance.GetMode());
                    }
                );

                AppLog.Log("About to create window");
                try {
                    StartApplication();
                } catch (Exception exception) {
                    AppLog.Log("Init", exception);
                } finally {
                    // Whether StartApplication returns or throws, the app-specific exit and thread
                    // shutdown run, and a GUI process then asks Windows Forms to exit.
                    AppLog.Log("Exit");
                    ProgramUtil.Try(
                        ExitApplication,
                        ThreadUtil.StopAllThreads
                    );
                    if (IsGUI) {
                        AppLog.Log("terminate process...");
                        System.Windows.Forms.Application.Exit();
                    }
                }
            }
        }

        public virtual void	StartApplication() {
            AppSpecific.Instance.Init();
            NoTrackingManager.Initialize(false);
        }
		#endregion

        public virtual System.Drawing.Color GetDimmedColor(System.Drawing.Color dimmed) {
            // Blends the given colour with gray through GraphicsUtil.MixColors, using a weight of
            // 25.
            return GraphicsUtil.MixColors(dimmed, Color.Gray, 25);
        }

		public virtual void ExitApplication() {
			AppLog.Log("PlatformSpecificNntpApp.ExitApplication()");

			AppSpecific.Instance.Exit();

			// general exit
			AppEvents.Exit(
				delegate () {
					if (PlatformSpecific.Instance.IsWindowsGUI  ||  PlatformSpecific.Instance.IsMacGUI) {
						if (WinUtil.MainWindow.GetControl() != null) {
						}
					}
				}
			);
        }

        public virtual System.Drawing.Color		GetMenuHilightColor() {
            return GetTextHighlightColor(true);
        }

        public virtual void		AddToDebugMenu(NntpApp.controls.ApplicationMainMenu mainMenu) {
        }

        public virtual IFileSystemWatcher		CreateFileSystemWatcher() {
            return new FileSystemWatcherWrapper();
        }


        public virtual int	AdjustTableColumnWidth(int originalWidth) {
            return originalWidth;
        }

        public virtual object	GetObjectFromResource(Type type, string name) {
            ComponentResourceManager resources = new ComponentResourceManager(type);
            return resources.GetObject(name);
        }

        public virtual XColor	GetTextMarkerColor() {
            double	h, s, l;

            // Mirrors the hue of the active text highlight colour while keeping its saturation and
            // lightness; a hue of 0.25 gives a marker hue of 0.75.
            GraphicsUtil.XColorFromColor(GetTextHighlightColor(true)).ToHSL(out h, out s, out l);
            return XColor.FromHSL(1 - h, s, l);
        }

        public virtual void	GetListItemHighlightColors(System.Drawing.Color normalTextColor, System.Drawing.Color normalBackgroundColor, System.Drawing.Color hilightColor, bool active, bool hilight, out System.Drawing.Color bgColor, out System.Drawing.Color textColor) {
            if (hilight) {
                // Color.Empty means no explicit highlight colour was given, so the platform colour
                // for the active or inactive state is used.
                if (hilightColor == Color.Empty)
                    hilightColor = GetListItemHighlightColor(active);

                bgColor = hilightColor;
                // The text is set to black or white, whichever contrasts with the highlight
                // background.
                textColor = GraphicsUtil.GetBlackOrWhiteContrast(hilightColor);
            } else {
                textColor = normalTextColor;
                bgColor = normalBackgroundColor;
            }
        }

        public virtual Color	GetListItemHighlightColor(bool active) {
            return GetTextHighlightColor(active);
        }

        public virtual void		ExtendDebugMenu() {
        }
    }
}
