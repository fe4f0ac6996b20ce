/*
 * Starts the macOS build: Main installs the Mac platform and ZalraDor app singletons, then passes
 * the arguments to the platform's RunApplication. TestApp is a separate wx.App. Its OnInit builds
 * a small window with one label and a File/Help menu bar.
 */
using System.Linq;
using wx;
using wxNntpWindows.nntp;
using NntpApp.cmd;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.controls;
using NntpApp;
using bc = NntpApp.cmd.batch.command;
using NntpApp.cmd.batch;
using wxNntpApp.forms;
using track;
using ZalraDor;

namespace NntpAppMacOS
{
    public static class ApplicationStart
    {
        public class TestApp : wx.App
        {
            Frame f;
            public TestApp()
                : base()
            {

            }

            public override bool OnInit()
            {
                // Sends wx log output to standard error and turns logging on before any window is
                // built.
                wx.Log.SetActiveTargetLogToStderr();
                wx.Log.IsEnabled = true;

                f = new Frame(null, -1, "Test", Window.wxDefaultPosition, new System.Drawing.Size(600, 400));
                StaticText t = new StaticText(f, -1, "TESTETETSTE");
                Sizer sizer = new BoxSizer(Orientation.wxVERTICAL);


                // Proportion 1 with wxEXPAND lets the label take all of the frame's space in both
                // directions.
                sizer.Add(t, 1, wx.SizerFlags.wxEXPAND, 0);

                f.SetSizer(sizer);

                f.Show();             


                Menu menuFile = new Menu();
                Menu menuHelp = new Menu();
                menuHelp.Append(10200, "TEST");

                wx.MenuItem itemAbout = new MenuItem(menuHelp, 5014, "dfdjdkfj");
                menuHelp.Append(itemAbout);

                menuFile.Append(10009, "E&xit\tAlt-X", "Quit this program");

                MenuBar menuBar = new MenuBar();
                menuBar.Append(menuFile, "&File");
                menuBar.Append(menuHelp, "&Qelp");
                f.MenuBar = menuBar;


                return base.OnInit();
            }

        }
        public static wx.App app;

        public static void Main(string[] args)
        {                        
            // Both singletons are set before RunApplication, which is called through the platform
            // instance assigned on this line.
            PlatformSpecific.Instance = new PlatformSpecificMac();
            NntpApp.AppSpecific.Instance = new AppSpecificZalraDorMacOS();

            PlatformSpecific.Instance.RunApplication(args);



        }
    }
}
