/*
 * Implements the platform utility interface with wxWidgets helpers and macOS tools. URLs go to the
 * default browser on the main thread, and files are opened or revealed with /usr/bin/open on Mac
 * and Utils.Execute elsewhere. Deleting to the trash goes through a Finder AppleScript. The busy
 * cursor state lives in one static flag shared by all instances, and the sound and file-type
 * registration methods do nothing.
 */
using System;
using System.IO;
using System.Windows.Forms;
using wx;
using NntpApp.nntp;

namespace NntpApp.util {
    public class MacWinUtilImplementation : IWinUtilImplementation {

        /// <summary>
        /// Last busy state applied, shared across instances so repeated SetBusy(true) calls start
        /// only one busy cursor; it is read and written only inside the delegate passed to
        /// RunInMainThreadWait.
        /// </summary>
        static bool sBusy = false;
        
        public void OpenUrl(int WindowHandle, string Url, string Action, string Parameters) {
            // Queued without waiting, so the call returns before the browser launches;
            // WindowHandle, Action and Parameters are ignored.
            ThreadUtilWindows.RunInMainThreadNoWait(
                delegate() {
                    Utils.LaunchDefaultBrowser(Url, 0);
                }
            );
        }

        public void OpenFile(int WindowHandle, string Path, string Action) {
            if (ReflectConfig.WxMAC) {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "/usr/bin/open";
                // Quoting keeps spaces and quote characters in Path intact inside the single
                // argument string.
                p.StartInfo.Arguments = QuoteArgument(Path);

                p.Start();
            }
            else {
                Utils.Execute(Path, 0);
            }
        }

        public void RevealFile(int WindowHandle, string path) {
            AppLog.Log("RevealFile: " + path + " Exists: " + File.Exists(path));

            if (!File.Exists(path)) {
                // Just a directory?
                while (path.Length > 0) {
                    if (Directory.Exists(path)) {
                        break;
                    }
                    path = path.Substring(0, path.Length - 1);
                }

                // Nothing left to reveal
                if (path.Length == 0) {
                    return;
                }
            }

            if (ReflectConfig.WxMAC) {
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                p.StartInfo.FileName = "/usr/bin/open";
                // The -R flag makes open select the item in Finder instead of opening it.
                p.StartInfo.Arguments = " -R " + QuoteArgument(path);

                p.Start();
            }
            else {
                // For an existing file its containing folder is opened; a directory path is opened
                // as is.
                string folder = File.Exists(path) ? System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)) : path;
                AppLog.Log("execute: " + folder);
                Utils.Execute(folder, 0);
            }
        }

        public long GetFreeDiskSpace(String Directory) {
            try {
                // Resolves a relative path against the current directory; any failure, including
                // an invalid path, returns -1.
                Directory = new DirectoryInfo(Directory).FullName;
                return FileFunctions.GetFreeDiskSpace(Directory);
            }
            catch (Exception ex) {
                AppLog.Log(ex);
                return -1;
            }
        }

        public void SetBusy(Control Control, bool Busy) {
            try {
                ThreadUtilWindows.RunInMainThreadWait(
                    Control,
                    delegate() {
                        // Skips the call when the state is unchanged, keeping BeginBusyCursor and
                        // EndBusyCursor calls paired.
                        if (Busy != sBusy) {
                            if (Busy) {
                                Utils.BeginBusyCursor();
                            }
                            else {
                                Utils.EndBusyCursor();
                            }
                            sBusy = Busy;
                        }
                    }
                );
            }
            catch (Exception ex) {
                AppLog.Log(ex);
            }
        }

        public void FlashWindow(Control Form, bool Invert) {
            // Form must wrap a wxWidgets top-level window, otherwise nothing happens; Invert is
            // ignored.
            TopLevelWindow wxForm = Form.WxWidgetsControl as TopLevelWindow;
            if (wxForm != null) {
                wxForm.RequestUserAttention(UserAttention.Info);
            }
        }

        public bool DeleteFileUsingRecycleBin(String filePath) {
            string[] script = new String[] {
                "tell application \"Finder\"",
                "set p to {0}",
                "set f to (POSIX file p) as string",
                "move f to trash",
                "end tell"
            };
            // filePath becomes the quoted {0} literal, and the method returns true only when the
            // script reports error 0.
            AppleScriptResult res = AppleScript.Run(script, filePath);
            return res.Error == 0;
        }

        public void PlaySystemSound(string Alias) {
        }

        public void PlaySoundByFile(string file) {
        }

        public bool IsFileTypeRegistered(string extension) {
            return false;
        }

        public FileInformation GetFileInfo(string path) {
            // A missing file throws instead of returning an empty result.
            if (!File.Exists(path)) {
                throw new FileNotFoundException("GetFileIcon could not find file", path);
            }

            FileInformation result = new FileInformation();
            result.Icon = Apple.GetFileIcon(path);
            result.HumanReadableFileType = Apple.GetHumanReadableFileType(path);
            return result;
        }

        private static string QuoteArgument(string value) {
            // Backslashes are escaped before quotes so the backslashes added for quotes are not
            // doubled.
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
