using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using NntpApp.util;
using NntpApp.nntp.verify;

namespace NntpApp.nntp.autodl
{
	/// <summary>
	/// The jobs of the download wizard, in order. A thread of its own runs the first job that is
	/// neither paused nor done, one at a time. The list is kept in "autodownload.txt" in the
	/// configuration folder (par file, thread, name, pause and state per line); a job read back
	/// has no posts, so it works with the files on disk.
	/// </summary>
	public class AutoDownloadManager
	{
		public static AutoDownloadManager Instance;

		private readonly List<DownloadTask> tasks = new List<DownloadTask>();
		private Thread thread;

		private AutoDownloadManager()
		{
		}

		public static void Create()
		{
			if (Instance == null) Instance = new AutoDownloadManager();
		}

		private static string StoreFile
		{
			get { return Path.Combine(Program.CfgPath, "autodownload.txt"); }
		}

		#region Start
		public void Init()
		{
			Initialize();
		}

		/// <summary>Reads the saved jobs and starts the thread that runs them.</summary>
		public void Initialize()
		{
			lock (this)
			{
				if (thread != null) return;
				Load();
				thread = ThreadUtil.StartThread("AutoDownloadManager", new ThreadStart(Loop));
			}
		}
		#endregion

		#region Jobs
		public List<DownloadTask> GetTasks()
		{
			lock (this)
				return new List<DownloadTask>(tasks);
		}

		/// <summary>
		/// Adds a job for a PAR2 set; false when a job for the same set (same recovery set) is
		/// already there.
		/// </summary>
		public bool AddTask(string parFile, List<Article> articles, long threadID, string name, bool isUpload)
		{
			string hash = VerifyUtil.GetFileHash(parFile);
			lock (this)
			{
				foreach (DownloadTask t in tasks)
				{
					if (!t.Removed && FileUtil.ExistsFile(t.ParFile) && VerifyUtil.GetFileHash(t.ParFile) == hash) return false;
				}
				DownloadTask task = new DownloadTask(parFile, articles, threadID, name);
				task.IsUpload = isUpload;
				tasks.Add(task);
				Monitor.PulseAll(this);
			}
			Save();
			return true;
		}

		/// <summary>Cancels a job; with deleteFiles its folder's files of the set are deleted too.</summary>
		public void RemoveTask(DownloadTask task, bool deleteFiles)
		{
			lock (this)
			{
				task.Removed = true;
				tasks.Remove(task);
			}
			if (deleteFiles)
			{
				foreach (DownloadTask.FileItem item in task.FileItems)
					FileUtil.Delete(item.Path);
				FileUtil.Delete(task.ParFile);
			}
			Save();
		}

		public void PauseTask(DownloadTask task, bool pause)
		{
			lock (this)
			{
				task.Pause = pause;
				Monitor.PulseAll(this);
			}
			Save();
		}

		/// <summary>Starts a job again from the beginning.</summary>
		public void RestartTask(DownloadTask task)
		{
			lock (this)
			{
				task.Pause = false;
				task.State = DownloadState.Initial;
				Monitor.PulseAll(this);
			}
			Save();
		}

		/// <summary>Moves a job one place up or down.</summary>
		public void MoveTask(DownloadTask task, bool up)
		{
			lock (this)
			{
				int i = tasks.IndexOf(task);
				int j = up ? i - 1 : i + 1;
				if (i < 0 || j < 0 || j >= tasks.Count) return;
				tasks[i] = tasks[j];
				tasks[j] = task;
			}
			Save();
		}

		/// <summary>True while a job is neither done nor paused.</summary>
		public bool IsRunning()
		{
			lock (this)
			{
				foreach (DownloadTask t in tasks)
					if (!t.IsDone && !t.Pause) return true;
				return false;
			}
		}
		#endregion

		#region Thread
		private void Loop()
		{
			while (true)
			{
				DownloadTask next = null;
				lock (this)
				{
					foreach (DownloadTask t in tasks)
					{
						if (!t.IsDone && !t.Pause)
						{
							next = t;
							break;
						}
					}
					if (next == null || AppEvents.IsPaused)
					{
						Monitor.Wait(this, 1000);
						continue;
					}
				}
				next.Process();
				Save();
				// A job that stopped on a pause waits; one that could not go on is not retried
				// at once.
				if (!next.IsDone && !next.Pause && !next.Removed) Thread.Sleep(5000);
			}
		}
		#endregion

		#region Store
		public void Save()
		{
			StringBuilder sb = new StringBuilder();
			lock (this)
			{
				foreach (DownloadTask t in tasks)
				{
					sb.Append(t.ParFile).Append('\t')
						.Append(t.KnownThreadID.ToString(CultureInfo.InvariantCulture)).Append('\t')
						.Append(t.Name).Append('\t')
						.Append(t.Pause ? "1" : "0").Append('\t')
						.Append(t.State.ToString()).Append('\n');
				}
			}
			try
			{
				File.WriteAllText(StoreFile, sb.ToString(), Encoding.UTF8);
			}
			catch (IOException ex)
			{
				AppLog.Log("AutoDownloadManager.Save", ex);
			}
		}

		private void Load()
		{
			if (!File.Exists(StoreFile)) return;
			foreach (string line in File.ReadAllLines(StoreFile, Encoding.UTF8))
			{
				string[] f = line.Split('\t');
				if (f.Length < 5 || !File.Exists(f[0])) continue;
				DownloadTask t = new DownloadTask(f[0], null, StringUtil.ToLong(f[1], 0), f[2]);
				t.Pause = f[3] == "1";
				DownloadState state;
				if (Enum.TryParse(f[4], out state) && (state == DownloadState.Finished || state == DownloadState.Error))
					t.State = state;
				tasks.Add(t);
			}
		}
		#endregion
	}
}
