using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using NntpApp.nntp.rar.cmdline;

namespace NntpApp.nntp.rar {
	/// <summary>
	/// Reads RAR archives (and the other kinds the tools know) with the system's lsar and unar
	/// programs: Open lists the entries, ReadHeader steps through them, Extract unpacks the
	/// current one. An encrypted archive asks for its password through PasswordRequired; a
	/// missing volume is announced through MissingVolume. Failures are thrown as UnrarException
	/// with the kind of error.
	/// </summary>
	public class Unrar {
		#region Types
		public enum OpenMode {
			List,
			Extract
		}

		public class UnrarException : IOException {
			public readonly UnRarErrorCode ErrorCode;

			public UnrarException(UnRarErrorCode code, string message) : base(message) {
				ErrorCode = code;
			}
		}
		#endregion

		#region Fields
		private const string ListProgram = "lsar";
		private const string ExtractProgram = "unar";

		private string archive;
		private string password;
		private List<RARFileInfo> entries;
		private int current = -1;

		public event PasswordRequiredHandler PasswordRequired;
		public event MissingVolumeHandler MissingVolume;
		#endregion

		#region Properties
		public RARFileInfo CurrentFile {
			get { return current >= 0 && current < entries.Count ? entries[current] : null; }
		}
		#endregion

		#region Methods
		/// <summary>Lists the archive; asks for the password first when entries or headers are encrypted.</summary>
		public void Open(string file, OpenMode mode) {
			archive = file;
			current = -1;
			// an archive whose headers are encrypted (rar -hp) lists nothing without its password
			bool headersEncrypted = false;
			try {
				entries = ReadListing();
			} catch (UnrarException e) {
				if (e.ErrorCode != UnRarErrorCode.Encrypted) throw;
				entries = new List<RARFileInfo>();
				headersEncrypted = true;
			}
			bool encrypted = headersEncrypted;
			foreach (RARFileInfo e in entries) encrypted |= e.IsEncrypted;
			if (encrypted && password == null) {
				PasswordRequiredEventArgs args = new PasswordRequiredEventArgs();
				PasswordRequiredHandler h = PasswordRequired;
				if (h != null) h(this, args);
				if (h == null || !args.ContinueOperation) {
					throw new UnrarException(UnRarErrorCode.Encrypted, "Password required: " + file);
				}
				if (headersEncrypted) {
					// listed with the password given: one it cannot list with is wrong
					password = args.Password;
					try {
						entries = ReadListing();
					} catch (UnrarException) {
						throw new UnrarException(UnRarErrorCode.Encrypted, "Wrong password: " + file);
					} finally {
						password = null;
					}
				}
				// RAR checks a password only by the data: the smallest encrypted entry is tested with it
				RARFileInfo test = null;
				foreach (RARFileInfo e in entries) if (e.IsEncrypted && (test == null || e.UnpackedSize < test.UnpackedSize)) test = e;
				string errors;
				if (test != null && Run(ListProgram, "-t -p " + Quote(args.Password) + " -i -- " + Quote(file) + " " + test.Index, new MemoryStream(), out errors) != 0) {
					throw new UnrarException(UnRarErrorCode.Encrypted, "Wrong password: " + file);
				}
				password = args.Password;
			}
		}

		/// <summary>Moves to the next entry; false after the last.</summary>
		public bool ReadHeader() {
			if (entries == null || current + 1 >= entries.Count) return false;
			current++;
			return true;
		}

		/// <summary>Leaves the current entry unpacked.</summary>
		public void Skip() {
		}

		/// <summary>
		/// Unpacks the current entry into the given file (through a temporary folder, as unar
		/// checks the data only when it writes files).
		/// </summary>
		public void Extract(string destination) {
			RARFileInfo entry = CurrentFile;
			if (entry == null) throw new InvalidOperationException("No current entry");
			string folder = Path.GetDirectoryName(Path.GetFullPath(destination));
			if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);
			while (true) {
				string temp = Path.Combine(Path.GetTempPath(), "unar-" + Guid.NewGuid().ToString("N"));
				try {
					StringBuilder args = new StringBuilder("-f -D -o ").Append(Quote(temp));
					if (password != null) args.Append(" -p ").Append(Quote(password));
					args.Append(" -i -- ").Append(Quote(archive)).Append(' ').Append(entry.Index);
					MemoryStream output = new MemoryStream();
					string errors;
					int exit = Run(ExtractProgram, args.ToString(), output, out errors);
					string messages = Encoding.UTF8.GetString(output.ToArray()) + errors;
					string[] files = Directory.Exists(temp) ? Directory.GetFiles(temp, "*", SearchOption.AllDirectories) : new string[0];
					if (exit == 0 && !messages.Contains("Failed") && files.Length > 0) {
						if (File.Exists(destination)) File.Delete(destination);
						File.Move(files[0], destination);
						return;
					}
					UnRarErrorCode code = Classify(messages, entry);
					if (code == UnRarErrorCode.PartMissing) {
						MissingVolumeEventArgs mv = new MissingVolumeEventArgs(NextVolumeName());
						MissingVolumeHandler h = MissingVolume;
						if (h != null) h(this, mv);
						if (mv.ContinueOperation) continue;
					}
					throw new UnrarException(code, messages.Trim());
				} finally {
					if (Directory.Exists(temp)) Directory.Delete(temp, true);
				}
			}
		}

		public void Close() {
			entries = null;
			current = -1;
		}
		#endregion

		#region Tools
		/// <summary>Reads the archive's entries from "lsar -j".</summary>
		internal List<RARFileInfo> ReadListing() {
			StringBuilder args = new StringBuilder("-j");
			if (password != null) args.Append(" -p ").Append(Quote(password));
			args.Append(" -- ").Append(Quote(archive));
			MemoryStream ms = new MemoryStream();
			string errors;
			int exit = Run(ListProgram, args.ToString(), ms, out errors);
			string json = Encoding.UTF8.GetString(ms.ToArray());
			if (exit != 0 || json.IndexOf("lsarContents", StringComparison.Ordinal) < 0) {
				UnRarErrorCode code = errors.Contains("requires a password") ? UnRarErrorCode.Encrypted : UnRarErrorCode.IOError;
				throw new UnrarException(code, "Cannot read archive " + archive + ": " + errors.Trim());
			}
			List<RARFileInfo> list = new List<RARFileInfo>();
			foreach (string entry in SplitEntries(json)) {
				RARFileInfo info = new RARFileInfo();
				info.FileName = JsonString(entry, "XADFileName");
				info.UnpackedSize = JsonNumber(entry, "XADFileSize");
				info.IsDirectory = JsonNumber(entry, "XADIsDirectory") != 0;
				info.IsEncrypted = JsonNumber(entry, "XADIsEncrypted") != 0;
				info.IsStored = JsonString(entry, "XADCompressionName") == "None";
				// a RAR entry's data: the first part of its XADSolidObject
				info.DataOffset = JsonNumber(entry, "Offset");
				info.DataLength = JsonNumber(entry, "InputLength");
				info.Index = (int)JsonNumber(entry, "XADIndex");
				list.Add(info);
			}
			return list;
		}

		private static UnRarErrorCode Classify(string errors, RARFileInfo entry) {
			if (errors.Contains("more data than was available") || errors.Contains("missing") || errors.Contains("Missing")) {
				return UnRarErrorCode.PartMissing;
			}
			if (errors.Contains("Wrong checksum") || errors.Contains("checksum")) {
				// A RAR archive has no password check: a wrong password shows as a bad checksum.
				return entry.IsEncrypted ? UnRarErrorCode.Encrypted : UnRarErrorCode.CrcFailed;
			}
			if (errors.Contains("password") || errors.Contains("Password")) return UnRarErrorCode.Encrypted;
			return UnRarErrorCode.IOError;
		}

		private string NextVolumeName() {
			List<string> missing = UnRarUtil.GetMissingParts(archive);
			if (missing.Count > 0) return missing[0];
			UnRarUtil.RarPart part = UnRarUtil.GetPartInfo(archive);
			List<string> all = UnRarUtil.GetAllFiles(archive);
			if (part == null) return archive;
			string last = all.Count > 0 ? Path.GetFileName(all[all.Count - 1]) : Path.GetFileName(archive);
			Match m = Regex.Match(last, @"\.part(\d+)\.rar$", RegexOptions.IgnoreCase);
			if (m.Success) {
				string num = (int.Parse(m.Groups[1].Value) + 1).ToString(new string('0', m.Groups[1].Value.Length));
				return part.BaseName + ".part" + num + ".rar";
			}
			return part.BaseName + ".r" + (all.Count - 1).ToString("00");
		}

		/// <summary>Runs a tool, copying its output into the stream; returns the exit code.</summary>
		private static int Run(string program, string arguments, Stream output, out string messages) {
			ProcessStartInfo psi = new ProcessStartInfo(program, arguments);
			psi.UseShellExecute = false;
			psi.CreateNoWindow = true;
			psi.RedirectStandardOutput = true;
			psi.RedirectStandardError = true;
			StringBuilder err = new StringBuilder();
			using (Process p = Process.Start(psi)) {
				p.ErrorDataReceived += delegate(object s, DataReceivedEventArgs e) {
					if (e.Data != null) lock (err) err.Append(e.Data).Append('\n');
				};
				p.BeginErrorReadLine();
				p.StandardOutput.BaseStream.CopyTo(output);
				p.WaitForExit();
				lock (err) messages = err.ToString();
				return p.ExitCode;
			}
		}

		private static string Quote(string s) {
			return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
		}

		/// <summary>The objects of the "lsarContents" array, as text.</summary>
		private static List<string> SplitEntries(string json) {
			List<string> list = new List<string>();
			int start = json.IndexOf('[', json.IndexOf("lsarContents", StringComparison.Ordinal));
			int depth = 0, objStart = -1;
			bool inString = false;
			for (int i = start + 1; i < json.Length; i++) {
				char c = json[i];
				if (inString) {
					if (c == '\\') i++;
					else if (c == '"') inString = false;
					continue;
				}
				if (c == '"') inString = true;
				else if (c == '{') {
					if (depth == 0) objStart = i;
					depth++;
				} else if (c == '}') {
					depth--;
					if (depth == 0) list.Add(json.Substring(objStart, i - objStart + 1));
				} else if (c == ']' && depth == 0) break;
			}
			return list;
		}

		private static string JsonString(string obj, string key) {
			Match m = Regex.Match(obj, "\"" + key + "\":\\s*\"((?:[^\"\\\\]|\\\\.)*)\"");
			if (!m.Success) return null;
			return Regex.Unescape(m.Groups[1].Value);
		}

		private static long JsonNumber(string obj, string key) {
			Match m = Regex.Match(obj, "\"" + key + "\":\\s*(-?\\d+|true|false)");
			if (!m.Success) return 0;
			if (m.Groups[1].Value == "true") return 1;
			if (m.Groups[1].Value == "false") return 0;
			return long.Parse(m.Groups[1].Value);
		}
		#endregion
	}
}
