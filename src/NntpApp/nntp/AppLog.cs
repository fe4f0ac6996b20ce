using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NntpApp.nntp {
	/// <summary>
	/// The program's log: every line goes to each of the Writers. Trace lines are written only for
	/// the topics listed in Masks (or for all topics when Masks holds "*").
	/// </summary>
	public static class AppLog {
		#region variables
		public static readonly List<AppLogWriter>	Writers = new List<AppLogWriter>();
		public static readonly List<string>			Masks = new List<string>();
		#endregion

		static AppLog() {
			// TRACE holds space-separated topics to trace, e.g. "lang app".
			string traceMasks = Environment.GetEnvironmentVariable("TRACE");
			if (traceMasks != null)
				Masks.AddRange(traceMasks.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
		}

		#region public methods
		public static void Log(string message) {
			Write(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + System.Threading.Thread.CurrentThread.ManagedThreadId + "] " + message);
		}

		public static void Log(Exception exception) {
			Log(null, exception);
		}

		public static void Log(string message, Exception exception) {
			Log((message == null ? "" : message + ": ") + (exception == null ? "(null)" : exception.ToString()));
		}

		public static void Trace(string topic, string message) {
			if (IsTraced(topic))
				Log("[" + topic + "] " + message);
		}

		public static bool IsTraced(string topic) {
			lock (Masks) {
				return Masks.Contains("*") || Masks.Contains(topic);
			}
		}

		public static void FlushLogFile() {
			foreach (AppLogWriter writer in GetWriters()) {
				try {
					writer.Flush();
				} catch {
				}
			}
		}
		#endregion

		#region private methods
		private static AppLogWriter[] GetWriters() {
			lock (Writers) {
				return Writers.ToArray();
			}
		}

		private static void Write(string line) {
			foreach (AppLogWriter writer in GetWriters()) {
				try {
					writer.Write(line);
				} catch {
				}
			}
		}
		#endregion
	}

	/// <summary>
	/// One destination of the log.
	/// </summary>
	public abstract class AppLogWriter {
		public abstract void Write(string line);
		public virtual void Flush() {
		}
	}

	/// <summary>
	/// Appends log lines to a file; the folder is created when missing.
	/// </summary>
	public class AppLogWriterToFile : AppLogWriter {
		private StreamWriter writer;

		public AppLogWriterToFile(string path) {
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			FileStream stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
			writer = new StreamWriter(stream, Encoding.UTF8);
			writer.AutoFlush = true;
		}

		public override void Write(string line) {
			lock (this) {
				writer.WriteLine(line);
			}
		}

		public override void Flush() {
			lock (this) {
				writer.Flush();
			}
		}
	}

	/// <summary>
	/// Writes log lines to the console (standard error when toStdErr is true).
	/// </summary>
	public class AppLogWriterToConsole : AppLogWriter {
		private bool toStdErr;

		public AppLogWriterToConsole(bool toStdErr) {
			this.toStdErr = toStdErr;
		}

		public override void Write(string line) {
			if (toStdErr)
				Console.Error.WriteLine(line);
			else
				Console.WriteLine(line);
		}
	}
}
