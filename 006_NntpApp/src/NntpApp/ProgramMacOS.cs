/*
 * Starts the application on macOS: Main routes wxWidgets logging and asserts into AppLog, reads
 * debug settings from environment variables, then runs a fixed series of startup steps through
 * runEvents. After startup it handles a command-line link, NZB file or pause switch and starts the
 * server; if another instance is already running, Main returns there without opening any window.
 * It then runs either the wxWidgets GUI with the ZalraDor main window or the web GUI, and the
 * shutdown steps in the finally block run whether that returns normally or throws.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Threading;
using System.IO;
using System.Drawing.Printing;
using System.Drawing;
using System.Security.Principal;

using NntpApp;
using NntpApp.nntp;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.forms.secure;
using NntpApp.util;

using wx;

namespace NntpApp
{
    public static class ProgramMacOS
    {
        /// <summary>
        /// Builds a 600x400 test frame with a label and a DataViewCtrl bound to a one-column string
        /// store holding one row, laid out in a horizontal sizer nested in a vertical one.
        /// </summary>
        public class TestApp : wx.App
        {
            public override bool OnInit()
            {
                Log.SetActiveTargetLogToStderr();
                Log.IsEnabled = true;

                Frame frame = new Frame(null, -1, "Test of DataViewListStore", Window.wxDefaultPosition, new System.Drawing.Size(600, 400));
                StaticText label = new StaticText(frame, -1, "DataViewListStore with one column which is not visible:");
                DataViewCtrl tree = new DataViewCtrl(frame, -1);

                DataViewListStore store = new DataViewListStore();
                tree.Model = store;

                // Store column 0 is the one shown by the text column with model index 0; each
                // appended row supplies one Variant per store column.
                store.AppendColumn(VariantType.String);
                tree.AppendTextColumn("column1", 0, DataViewCellMode.Activatable, 200, Alignment.wxALIGN_CENTER_HORIZONTAL, DataViewColumnFlag.None);
                List<Variant> row = new List<Variant>();
                row.Add(new Variant("item1"));
                store.AppendItem(row);

                BoxSizer vsizer = new BoxSizer(wx.Orientation.wxVERTICAL);
                BoxSizer hsizer = new BoxSizer(wx.Orientation.wxHORIZONTAL);
                vsizer.Add(hsizer, 1, SizerFlags.Expand, 0);
                hsizer.Add(label);
                hsizer.Add(tree, 1, SizerFlags.Expand, 0);

                frame.SetSizer(vsizer);
                frame.Show();

                return base.OnInit();
            }
        }

        #region variables
        /// <summary>
        /// Static so the GUI start delegate in Main can make it the active wx log target again
        /// after initAppOSValues has switched wx logging to stderr.
        /// </summary>
        public static LogToDotNET WxToAppLogLogger;
        #endregion

        #region public methods

        /// <summary>
        /// Flushes right after writing so the kill marker reaches the log file before the process
        /// ends.
        /// </summary>
        public static void Aborted()
        {
            AppLog.Log("THE PROGRAM WAS KILLED BY MACOS.");
            AppLog.FlushLogFile();
        }

        public static void SetupLogging()
        {
        }

        #endregion

        #region private methods

        /// <summary>
        /// Held in a static field so the registered delegate instance stays referenced; Main
        /// creates it once and reuses it.
        /// </summary>
        private static Assert.AssertHandler assertHandler;
        /// <summary>
        /// Logs the failed condition, its location, the message and the managed stack, then asks
        /// the user; OK flushes and exits with code 255, Cancel only flushes and lets execution
        /// continue after the assert.
        /// </summary>
        private static void assertCallback(String file, Int32 line, String func, String cond, String msg)
        {
            AppLog.Log("wxASSERT failed: " + cond + " in " + func + " (" + file + ":" + line + ")");
            AppLog.Log("wxASSERT message: " + msg);
            AppLog.Log(System.Environment.StackTrace);

            DialogResult result = System.Windows.Forms.MessageBox.Show(null, "Fatal error occurred and execution terminated! (Error code 1001)", "Fatal Error", MessageBoxButtons.OKCancel);
            AppLog.FlushLogFile();
            if (result == DialogResult.OK)
            {
                // default DOS crash application errorlevel
                Environment.Exit(255);
            }
        }

        /// <summary>
        /// Same single-creation pattern as assertHandler; testLoggerCallback forwards each wx log
        /// text to AppLog with a "LogMessage: " prefix.
        /// </summary>
        private static LogToDotNET.DoLogText loggerCallback;
        private static void testLoggerCallback(string msg)
        {
            AppLog.Log("LogMessage: " + msg);
        }

        #endregion

        public static void Main(string[] args)
        {
            Console.WriteLine("1. Main");
            Console.WriteLine("   ProgramCarbon.Main: args[0]=\"" + Environment.CurrentDirectory);

            // Removing all existing listeners first means Debug output goes only to the app log
            // from here on.
            Debug.Listeners.Clear();
            Debug.Listeners.Add(new AppLogTraceListener("TRACE"));

            if (assertHandler == null)
                assertHandler = new Assert.AssertHandler(assertCallback);
            Assert.SetAssertHandler(assertHandler);
            if (loggerCallback == null)
                loggerCallback = new LogToDotNET.DoLogText(testLoggerCallback);
            // From here on wx log messages pass through testLoggerCallback into AppLog.
            WxToAppLogLogger = new LogToDotNET(loggerCallback);
            Log.SetActiveTarget(WxToAppLogLogger);
            // The build label is MAC_CARBON if set, otherwise MAC_COCOA, otherwise MAC???.
            Log.LogMessage("wxWidgets version string: \"" + (ReflectConfig.WxMAC_CARBON ? "MAC_CARBON" : (ReflectConfig.WxMAC_COCOA ? "MAC_COCOA" : "MAC???")) + "\" " + ReflectConfig.GetWxVersion());
            AppLog.Log("STARTING...");
            AppLog.Log("   ProgramCarbon.Main: started");
            Log.LogMessage("2. Main");
            AppLog.Log("2. Main");

            // Environment flags are read first so LogToConsole, developer features and trace masks
            // are set before the remaining startup steps run.
            setEnvVars();
            SetupLogging();
            string cmdline = Program.GetCommandLineParam(args);

            AppLog.Trace(NntpApp.nntp.AppEvents.OP_STARTUP, "cmdline: \"" + cmdline);
            Settings.InitLanguage(AppEventsWindows.GetLanguageFromCmdLine(cmdline));

            AppLog.Trace(NntpApp.nntp.AppEvents.OP_STARTUP, "Language: \"" + Settings.Language);

            string[] customizers = new string[] { "xtractdates", "setascontent", "cleanupdates" };
            CustomizationManager.Instance.LoadCustomizations(customizers);

            // Steps run in the order listed; a step that throws is logged and the next still runs,
            // so a failure in InitSetupConfig, for example, does not stop AppPath and CfgPath from
            // being set.
            runEvents(delegate() { WinUtil.Implementation = new NntpApp.util.MacWinUtilImplementation(); },
                      delegate()
                      {
                          Application.StartupPath = Environment.CurrentDirectory;
                          Application.ThreadException += new ThreadExceptionEventHandler(Program.Application_ThreadException);
                          AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Program.CurrentDomain_UnhandledException);
                      },
                      delegate()
                      {
                          AppEventsWindows.InitSetupConfig(cmdline);
                      },
                      delegate
                      {
                          // AppPath depends on StartupPath, which the earlier step sets to the
                          // current directory; CfgPath is the ApplicationData folder joined with
                          // the partner app name, made absolute by DirectoryInfo.
                          Program.AppPath = Application.StartupPath;
                          Program.CfgPath = new DirectoryInfo(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                                                                                            nntp.server.Partner.Instance.GetAppNameLink())).FullName;
                      },
                      delegate
                      {
                          // On a non-Mac build this step throws; runEvents logs it, the rest of
                          // this step is skipped, and the following steps still run.
                          if (wx.ReflectConfig.WxMAC)
                          {
                              PlatformSpecific.Instance = new PlatformSpecificMac();
                          }
                          else
                          {
                              throw new Exception("Unknown platform needs PlatformSpecific implementation!");
                          }
                          AppLog.Log("   PlatformSpecific.Instance: " + PlatformSpecific.Instance.GetProgramVersion());
                          // Carbon builds get a media player on the QuickTime backend; any other
                          // build gets the empty player.
                          PlatformSpecific.Instance.CreateAudioPlayer = delegate
                          {
                              if (ReflectConfig.WxMAC_CARBON)
                                  return new nntp.audio.AudioPlayerWxMedia(MediaCtrl.wxMEDIABACKEND_QUICKTIME);
                              return new nntp.audio.AudioPlayerEmpty();
                          };
                          AppLog.Log("   VLCPath: " + PlatformSpecific.Instance.GetVLCPath());
                      },
                      delegate()
                      {
                          AppEventsWindows.InitMainConfig(cmdline);
                      },
                      new ThreadStart(Program.SetLanguage),
                      new ThreadStart(AppEventsWindows.Init),
                      // load resources in custom controls
                      new ThreadStart(initAppOSValues));

            // start server mode
            try
            {
                // Acts on the command-line argument before the server starts: a link, an existing
                // NZB file, or a pause switch.
                processInputFile(cmdline);

                // Unless console logging was requested, the process's standard file descriptors
                // are redirected to the log file's handle, so later console output lands in the
                // log.
                if (!Settings.LogToConsole)
                {
                    int handle = AppLog.fstream.Handle.ToInt32();
                    AppLog.Log("Redirecting standard output to log file handle " + handle);
                    wx.Apple.RedirectStdFDsToFD(handle);
                }

                // This returns from Main itself, skipping the GUI and the shutdown steps below.
                if (NntpApp.nntp.ZalraDorController.Instance.IsOtherInstanceRunning()) return;
                ZalraDorController.Instance.StartServer();
            }
            catch (Exception ex)
            {
                // Any startup error is logged and execution continues into GUI mode.
                AppLog.Log(ex);
            }

            runEvents(delegate
                      {
                          // Runs after the config is loaded, since it reads the mode from
                          // AppConfig.
                          Program.SetAdminPermissions(nntp.AppConfig.Instance.GetMode());
                      });

            // start of GUI mode
            try
            {
                // On Mac the first operand is false, so CreateMutex is never called here.
                if (!wx.ReflectConfig.WxMAC && !Program.CreateMutex())
                {
                }
            }
            catch (Exception ex) { AppLog.Log(ex); }

            // draw form
            AppLog.Log("\tax - Task: Opening window...");

            try
            {
                if (NntpApp.util.PlatformSpecific.Instance.IsGUI)
                {
                    wxWidgetsApplication app = new wxWidgetsApplication();
                    // A null section is looked up in the section named by an empty string.
                    app.GetLocalizedStringDlg = delegate(string section, string name)
                    {
                        if (section != null)
                        {
                            return XResource.Section(section).GetString(name);
                        }
                        return XResource.Section("").GetString(name);
                    };
                    // Only links accepted by IsValidLink are opened; others are logged with the
                    // full URL.
                    app.MacOpenURL += delegate(string url)
                    {
                        if (NntpApp.nntp.ZalradorLinkUtil.IsValidLink(url))
                        {
                            NntpApp.nntp.ZalradorLinkUtil.OpenLink(null, url, false);
                        }
                        else
                        {
                            AppLog.Log("Invalid link received from the Mac Open Document Event for the wxWidget MacOpenURL event. The Link is: " + url);
                        }
                    };
                    // Files handed to the app through the open-file event are imported with the
                    // Newzbin importer.
                    app.MacOpenFile += delegate(string file)
                    {
                        NntpApp.nntp.AppCommandsWindows.Instance.ImportNewzbinFile(file);
                    };
                    // The app is registered before Application.Run so the run delegate works with
                    // these handlers attached.
                    Application.WxWidgetsApplication = app;

                    Application.Run(delegate
                    {
                        AppLog.Log("AUTOENTER ");
                        // Restores the working directory to the startup path captured during
                        // startup.
                        Environment.CurrentDirectory = Program.AppPath;

                        Console.WriteLine("   ProgramCarbon.Main: reSetWD=\"" + Environment.CurrentDirectory);

                        // Switches wx logging back from stderr, which initAppOSValues set, to the
                        // AppLog forwarder.
                        Log.SetActiveTarget(WxToAppLogLogger);
                        Log.IsEnabled = true;

                        // Only when TEST_WINDOW is "true" in any case or "1".
                        if (testEnvVar("TEST_WINDOW"))
                        {
                            new Frame(new IntPtr(1)).Destroy();
                        }

                        ZalraDor mainWindow = new ZalraDor();
                        return mainWindow;
                    });
                }
                else
                {
                    Program.RunWebGUI();
                }
            }
            catch (Exception ex)
            {
                // Logged only; the finally block still runs the shutdown steps.
                AppLog.Log("FATAL ERROR -  ", ex);
            }
            finally
            {
                // exit graceful
                AppLog.Log("Task: PreExit");

                // Shutdown order is app exit handling, mutex release on non-Mac builds, then
                // stopping all threads, each isolated by runEvents.
                runEvents(new ThreadStart(AppEventsWindows.Exit),
                          delegate
                          {
                              // release mutex
                              if (!wx.ReflectConfig.WxMAC)
                              {
                                  Program.ReleaseMutex();
                              }
                          },
                          new ThreadStart(ThreadUtil.StopAllThreads));

                // Application.Exit is called only in GUI mode; the web GUI path skips it.
                if (PlatformSpecific.Instance.IsGUI)
                {
                    AppLog.Log("Task: Exit");
                    Application.Exit();
                }
            }
        }

        #region private methods

        /// <summary>
        /// Runs the steps in argument order and swallows each step's exception after logging it, so
        /// one failure never stops the rest; with no arguments it does nothing.
        /// </summary>
        private static void runEvents(params ThreadStart[] fns)
        {
            foreach (ThreadStart fn in fns)
            {
                try
                {
                    fn();
                }
                catch (Exception ex)
                {
                    AppLog.Log(ex);
                }
            }
        }

        /// <summary>
        /// Examples: "TRUE" or "true" gives true, "1" gives true, "yes" or an unset variable gives
        /// false; the result is logged either way.
        /// </summary>
        private static bool testEnvVar(string name)
        {
            bool test = false;
            string value = Environment.GetEnvironmentVariable(name);
            if (value != null)
            {
                test = value.ToLower().Equals("true") || value.Equals("1");
            }
            AppLog.Log("EnvVar: \"" + name + "\" = " + test);
            return test;
        }

        /// <summary>
        /// Checks run in order: protocol links first, then NZB files that exist on disk, then the
        /// exact switches --standby (pause) and --active (resume); an empty or unmatched argument
        /// does nothing.
        /// </summary>
        private static void processInputFile(string file)
        {
            if (!util.StringUtil.IsEmpty(file))
            {
                if (file.StartsWith(Settings.PROTOCOL_SCHEME + "://"))
                {
                    ZalraDorController.Instance.OpenZalradorLink(file);
                }
                else if (util.FileNameUtil.IsExtension(file, AppFileConstants.NZB_FILE_EXT) && util.FileUtil.ExistsFile(file))
                {
                    // If copying fails, the original path comes back and that file is opened
                    // instead.
                    string tempfile = createTempCopyForNZB(file);
                    // from now, never use file again, use only tempfile
                    ZalraDorController.Instance.OpenNZBFile(tempfile);
                }
                else if (file == "--standby")
                {
                    ZalraDorController.Instance.Pause(true);
                }
                else if (file == "--active")
                {
                    ZalraDorController.Instance.Pause(false);
                }
            }
        }

        /**
         * Reads the debug, developer and trace settings from environment variables.
         */
        private static void setEnvVars()
        {
            Settings.LogToConsole = testEnvVar("DEBUG");
            Settings.DeveloperFeaturesEnabled = testEnvVar("DEVELOPER");
            // The delegate reads Settings at each call, so later changes to
            // DeveloperFeaturesEnabled are seen by wx.
            wx.SystemOptions.DeveloperFeaturesEnabled = delegate { return Settings.DeveloperFeaturesEnabled; };
            string traceMasks = Environment.GetEnvironmentVariable("WXTRACE");
            if (traceMasks != null)
            {
                // Split on spaces with empties dropped, so "a  b" yields the two masks a and b.
                string[] masks = traceMasks.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string mask in masks)
                {
                    SetTraceMask(mask);
                }
            }
        }

        /// <summary>
        /// Copies into the temp folder under a unique name built from the file name, overwriting if
        /// that name exists; on any error it logs and returns the original path.
        /// </summary>
        private static string createTempCopyForNZB(string file)
        {
            try
            {
                string dir = Path.GetTempPath();
                string newfilename = util.FileNameUtil.MakeUnique(dir, util.FileNameUtil.GetFilenameWithoutFolder(file));
                File.Copy(file, newfilename, true);
                return newfilename;
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
                return file;
            }
        }

        /// <summary>
        /// Initializes the localized button texts, the checkbox image and the wx logging.
        /// </summary>
        private static void initAppOSValues()
        {
            XResource xresource = new XResource();

            // Button texts come lowercased from the resource strings.
            System.Windows.Forms.Button.TextOk = xresource["Ok"].ToLower();
            System.Windows.Forms.Button.TextCancel = xresource["Cancel"].ToLower();
            TableBase.CheckBoxOnImage = Images.CheckboxOn;
            // Switches wx logging to stderr for the rest of startup; the GUI start delegate in
            // Main switches it back to WxToAppLogLogger.
            Log.SetActiveTargetLogToStderr();
            Log.IsEnabled = true;

            Console.WriteLine("   ProgramCarbon.Main: CWD=\"" + Environment.CurrentDirectory);
        }

        /// <summary>
        /// Registers the mask with both AppLog and wx tracing so both loggers filter on it.
        /// </summary>
        private static void SetTraceMask(string mask)
        {
            Console.WriteLine("SetTraceMask: \"" + mask);
            AppLog.Masks.Add(mask);

            Log.AddTraceMask(mask);
        }

        #endregion

    }
}
