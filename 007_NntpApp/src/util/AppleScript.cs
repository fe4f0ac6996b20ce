/*
 * Runs AppleScript on macOS: each parameter is escaped and quoted as an AppleScript string
 * literal, then substituted into the joined script lines with String.Format. On other platforms a
 * fixed failure result is returned.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using NntpApp.nntp;
using wx;

namespace NntpApp.util {
    public static class AppleScript {
        public static AppleScriptResult Run(string[] Script, params string[] Parameters) {
            AppLog.Trace("applescript", "cwd is: " + System.Environment.CurrentDirectory);
            AppleScriptResult res = new AppleScriptResult();

            if (ReflectConfig.WxMAC) {
                int error = 0;

                // Rewrites the Parameters array in place, so an array the caller passed directly
                // holds the quoted values afterwards; for example a"b becomes "a\"b" including the
                // outer quotes.
                for (int i = 0; i < Parameters.Length; i++) {
                    // Escape all \, " and ' chars
                    Parameters[i] = "\"" + Parameters[i].Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("'", "\\'") + "\"";
                }

                StringBuilder sb = new StringBuilder();

                foreach (string line in Script) {
                    sb.Append(line);
                    sb.Append("\n");
                }

                // Script lines use {0}, {1} placeholders, so any literal brace in the script must
                // be doubled or String.Format throws.
                string script = String.Format(sb.ToString(), Parameters);
                AppLog.Trace("applescript", "execute applescript: " + script);
                res.Result = wx.Apple.RunAppleScript(script, ref error);
                res.Error = error;
            }
            else {
                // Error -1 marks a platform without AppleScript; DeleteFileUsingRecycleBin treats
                // any nonzero Error as failure.
                res.Result = "No AppleScript.";
                res.Error = -1;
            }

            return res;
        }

        [DllImport("wx-c", EntryPoint = "wxApple_RunAppleScript")]
        static extern IntPtr wxApple_RunAppleScript(IntPtr Script, ref int Error);
    }

    public class AppleScriptResult {
        public int Error {
            get;
            set;
        }
        public string Result {
            get;
            set;
        }
    }
}
