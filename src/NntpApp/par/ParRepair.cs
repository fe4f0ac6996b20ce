using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using NntpApp.util;
using NntpApp.nntp;

namespace NntpApp.par {
	/// <summary>
	/// Checks and repairs the files of a parity set with the system's par2 program (par2cmdline,
	/// which reads PAR2 and PAR 1.0 sets): a scan runs "par2 verify", a repair "par2 repair", on
	/// the set's main file and the extra files found so far; their output gives the state of each
	/// file and of the set, which is reported through StatusChanged, the progress through
	/// Progress.Changed.
	/// </summary>
	public abstract class ParRepair {
		#region Types
		public delegate void StatusChangedDlg(RepairStatus status, long neededRepairBytes,
			List<FileDescription> fileDescriptions, long foundRecoveryBytes);

		/// <summary>Reports the step running and its percentage.</summary>
		public class RepairProgress {
			public event ProgressStatusChanged Changed;

			internal void Report(string title, int percent) {
				ProgressStatusChanged h = Changed;
				if (h != null) h(title, percent);
			}
		}
		#endregion

		#region Fields
		private const string Par2Program = "par2";

		private static readonly Regex targetRegex = new Regex("Target: \"(.+?)\" - (found|missing|damaged\\. Found (\\d+) of (\\d+) data blocks)\\.");
		// a set's file that holds none of its blocks (cut short or overwritten): damaged, 0 found
		private static readonly Regex noDataRegex = new Regex("File: \"(.+?)\" - (no data found)\\.");
		private static readonly Regex matchRegex = new Regex("File: \"(.+?)\" - is a match for \"(.+?)\"\\.");
		private static readonly Regex foundFromRegex = new Regex("File: \"(.+?)\" - found (\\d+) of (\\d+) data blocks from \"(.+?)\"\\.");
		private static readonly Regex blockSizeRegex = new Regex("The block size used was (\\d+) bytes\\.");
		private static readonly Regex needRegex = new Regex("You need (\\d+) more recovery blocks");
		private static readonly Regex haveRegex = new Regex("You have (\\d+) recovery blocks available\\.");
		private static readonly Regex percentRegex = new Regex("(Loading|Scanning|Repairing|Verifying): (\\d+)\\.\\d%");

		protected readonly string parFile;
		private readonly List<string> extraFiles = new List<string>();
		private Process process;
		private volatile bool stopped;
		// kept from report to report: the repair screen keeps the list while its count is the same
		private readonly Map<string, FileDescription> byName = new Map<string, FileDescription>();
		private readonly List<FileDescription> list = new List<FileDescription>();

		public readonly RepairProgress Progress = new RepairProgress();
		public event StatusChangedDlg StatusChanged;
		#endregion

		protected ParRepair(string parFile) {
			this.parFile = parFile;
		}

		#region Methods
		/// <summary>Checks the set with the files beside the par file.</summary>
		public void InitialScan() {
			ScanNewFiles(new List<string>(Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(parFile)))), false);
		}

		/// <summary>Checks the set again, e.g. after files changed on disk.</summary>
		public void QuickScan() {
			Verify();
		}

		/// <summary>Adds downloaded files to those checked against the set, then checks it.</summary>
		public void ScanNewFiles(List<string> files, bool rescan) {
			lock (extraFiles) {
				foreach (string f in files) {
					if (!extraFiles.Contains(f) && string.Compare(f, parFile, true) != 0) extraFiles.Add(f);
				}
			}
			Verify();
		}

		/// <summary>Repairs the set (renaming and rebuilding files), then checks it.</summary>
		public void Repair() {
			string output;
			int exit = RunPar2("repair", out output);
			if (stopped) return;
			if (exit == 0) {
				Report(output, RepairStatus.Repaired);
			} else {
				Report(output, null);
			}
		}

		/// <summary>Ends a running check or repair.</summary>
		public void Stop() {
			stopped = true;
			Process p = process;
			try {
				if (p != null && !p.HasExited) p.Kill();
			} catch (InvalidOperationException) {
			}
		}

		private void Verify() {
			string output;
			RunPar2("verify", out output);
			if (stopped) return;
			Report(output, null);
		}

		/// <summary>Runs par2 in the set's folder, passing on the percentages it prints.</summary>
		private int RunPar2(string command, out string output) {
			StringBuilder args = new StringBuilder(command);
			args.Append(" -- ").Append(Quote(parFile));
			lock (extraFiles) {
				foreach (string f in extraFiles) args.Append(' ').Append(Quote(f));
			}
			ProcessStartInfo psi = new ProcessStartInfo(Par2Program, args.ToString());
			psi.UseShellExecute = false;
			psi.CreateNoWindow = true;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			psi.WorkingDirectory = Path.GetDirectoryName(Path.GetFullPath(parFile));
			StringBuilder all = new StringBuilder();
			using (Process p = Process.Start(psi)) {
				process = p;
				p.ErrorDataReceived += delegate(object s, DataReceivedEventArgs e) {
					if (e.Data != null) lock (all) all.Append(e.Data).Append('\n');
				};
				p.BeginErrorReadLine();
				char[] buffer = new char[4096];
				int n;
				int lastPercent = -1;
				while ((n = p.StandardOutput.Read(buffer, 0, buffer.Length)) > 0) {
					string chunk = new string(buffer, 0, n);
					lock (all) all.Append(chunk);
					MatchCollection ms = percentRegex.Matches(chunk);
					if (ms.Count > 0) {
						Match m = ms[ms.Count - 1];
						int percent = int.Parse(m.Groups[2].Value);
						if (percent != lastPercent) {
							lastPercent = percent;
							Progress.Report(m.Groups[1].Value, percent);
						}
					}
				}
				p.WaitForExit();
				process = null;
				lock (all) output = all.ToString();
				AppLog.Trace("par2", command + " " + parFile + ": exit " + p.ExitCode);
				return p.ExitCode;
			}
		}

		private static string Quote(string s) {
			return "\"" + s.Replace("\"", "\\\"") + "\"";
		}

		/// <summary>Reads the state of every file and of the set from par2's output.</summary>
		private void Report(string output, RepairStatus? forced) {
			string folder = Path.GetDirectoryName(Path.GetFullPath(parFile));
			// the set's own files are those checked before the extra files
			int extra = output.IndexOf("Scanning extra files:");
			List<Match> targets = new List<Match>();
			foreach (Match m in targetRegex.Matches(output)) targets.Add(m);
			foreach (Match m in noDataRegex.Matches(extra < 0 ? output : output.Substring(0, extra))) targets.Add(m);
			targets.Sort((a, b) => a.Index - b.Index);
			foreach (Match m in targets) {
				string name = m.Groups[1].Value;
				FileDescription d = byName[name];
				if (d == null) {
					d = new FileDescription();
					d.FileName = name;
					d.FileNameOriginal = name;
					d.FilePath = Path.Combine(folder, name);
					byName[name] = d;
					list.Add(d);
				}
				// the size on disk, -1 (unknown) for a file that is not there
				d.FileLength = File.Exists(d.FilePath) ? new FileInfo(d.FilePath).Length : -1;
				string state = m.Groups[2].Value;
				if (state == "found") {
					d.Status = FileStatus.Complete;
					d.AddFoundFile(d.FilePath);
				} else if (state == "missing") {
					d.Status = FileStatus.Missing;
				} else {
					d.Status = FileStatus.Incomplete;
					d.NumFoundSlices = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
					d.NumSlices = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0;
					d.AddFoundFile(d.FilePath);
				}
			}
			bool renameOnly = false;
			foreach (Match m in matchRegex.Matches(output)) {
				FileDescription d = byName[m.Groups[2].Value];
				if (d == null || d.Status == FileStatus.Complete) continue;
				d.Status = FileStatus.Renamed;
				d.AddFoundFile(Path.Combine(folder, m.Groups[1].Value));
				renameOnly = true;
			}
			foreach (Match m in foundFromRegex.Matches(output)) {
				FileDescription d = byName[m.Groups[4].Value];
				if (d == null || d.Status == FileStatus.Complete) continue;
				d.Status = FileStatus.Found;
				d.AddFoundFile(Path.Combine(folder, m.Groups[1].Value));
				renameOnly = false;
			}
			foreach (FileDescription d in list) {
				if (d.Status == FileStatus.Incomplete || d.Status == FileStatus.Missing) renameOnly = false;
			}

			long blockSize = GetNumber(blockSizeRegex, output);
			long needed = GetNumber(needRegex, output) * blockSize;
			long found = GetNumber(haveRegex, output) * blockSize;

			RepairStatus status;
			if (forced.HasValue) {
				status = forced.Value;
			} else if (output.Contains("All files are correct, repair is not required.")) {
				status = RepairStatus.NoRepairNeeded;
			} else if (output.Contains("Repair is possible.")) {
				status = renameOnly ? RepairStatus.CanRename : RepairStatus.CanRepair;
			} else if (output.Contains("Repair is not possible.")) {
				status = RepairStatus.NeedMorePars;
			} else {
				status = RepairStatus.NeedMoreInfo;
			}
			StatusChangedDlg h = StatusChanged;
			if (h != null) h(status, needed, list, found);
		}

		private static long GetNumber(Regex regex, string text) {
			Match m = regex.Match(text);
			return m.Success ? long.Parse(m.Groups[1].Value) : 0;
		}
		#endregion
	}
}
