/*
 * Holds one process-wide table that maps message IDs to read state, thread state, download path
 * and last-change time. The table is loaded from the config folder when the singleton is built.
 * Calls to Set or the clear method schedule a delayed save through a DelayedTask. Set also
 * schedules a deferred status-changed event and trims the table once it grows past its size limit.
 * Access to the table is guarded by locking the instance.
 */
using System;
using System.IO;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp
{
	public class ArticleStatus : SerializeObject
	{
		public static readonly ArticleStatus Instance = new ArticleStatus();

		private const string filename = "articlestatus.dat";
		/// <summary>
		/// Once the table holds more than this many entries, Set prunes it.
		/// </summary>
		private const int MaxSize = 10000;
		
		private DelayedTask delayedTask;
		private DelayedTask fireStatusChangedTask;
		private Map<string, Status> status = new Map<string, Status>();
		
		private ArticleStatus()
		{
			SerializeUtil.Load(this, Path.Combine(Program.CfgPath, filename), false); 		
			delayedTask = new DelayedTask(PlatformSpecific.Instance.GetDelayedSaveWait(DelayedSaveFile.ArticleStatus), new ThreadStart(save));
			fireStatusChangedTask = new DelayedTask(300, new ThreadStart(fireStatusChanged));
		}

		/// <summary>
		/// With create false, an unknown ID gives null. With create true, a new entry is stored,
		/// marked New for both article and thread, and stamped with the current time.
		/// </summary>
		public Status Get(string messageID, bool create)
		{
			if (messageID == null) throw new ArgumentNullException("messageID");
			lock (this)
			{
				Status obj = status[messageID];
				if (obj == null) {
					if (create) {
						obj = new Status();
						obj.ArticleState = ViewState.New;
						obj.ThreadState = ViewState.New;
						obj.LastChanged = DateTime.Now;
						status[messageID] = obj;
					}
				}
				return obj;
			}
		}

		public void Set(string messageID, Status status)
		{
			if (messageID == null) throw new ArgumentNullException("messageID");
			lock (this)
			{
				this.status.Remove(messageID);
				this.status[messageID] = status;
				prune();
				fireStatusChangedTask.Run();
			}
			setDirty();
		}

		/// <summary>
		/// Resets every thread marked Seen back to New. Article states are left unchanged.
		/// </summary>
		public void ClearGarnefenSeenFlag()
		{
			lock (this)
			{
				foreach (string key in status.Keys)
				{
					Status obj = status[key];
					if (obj != null && obj.ThreadState == ViewState.Seen)
					{
						obj.ThreadState = ViewState.New;
					}
				}
			}
			setDirty();
		}
		
		private void setDirty()
		{
			delayedTask.Run();
		}

		/// <summary>
		/// Holds the same lock as Get and Set, so the table is not changed while the file is
		/// written.
		/// </summary>
		private void save()
		{
			lock (this)
			{
				SerializeUtil.Save(this, Path.Combine(Program.CfgPath, filename), true);
			}
		}
		
		private void fireStatusChanged()
		{
			AppEvents.FireStatusChanged();
		}

		/// <summary>
		/// Entries are sorted oldest first by LastChanged, and the oldest tenth is removed. For
		/// example, 10001 entries give a prune count of 1000, which leaves 9001. Any failure is
		/// logged instead of passed back to Set.
		/// </summary>
		private void prune()
		{
			try
			{
				// Set calls this while already holding the lock, and re-entering it on the same
				// thread is allowed.
				lock (this)
				{
					if (status.Count <= MaxSize) return;
					
					System.Collections.Generic.List<SortableStatus> sorted = new System.Collections.Generic.List<SortableStatus>();
					foreach (string messageID in status.Keys)
					{
						sorted.Add(new SortableStatus(messageID, status[messageID]));
					}
					sorted.Sort();

					int pruneCount = sorted.Count / 10;
					for (int i=0; i < pruneCount; i++)
					{
						status.Remove(sorted[i].MessageID);
					}
				}
				setDirty();
			}
			catch (Exception e)
			{
				AppLog.Log(e);
			}
			
		}

		#region SerializeObject
		/// <summary>
		/// Each record starts with a true flag and holds the ID, both states as bytes, the ticks
		/// and the path. A final false marks the end, and Deserialize reads until it meets that
		/// false.
		/// </summary>
		public void Serialize(BinaryWriter w)
		{
			foreach (string messageID in status.Keys)
			{
				Status obj = status[messageID];
				w.Write(true);
				w.Write(messageID);
				w.Write((byte)obj.ArticleState);
				w.Write((byte)obj.ThreadState);
				w.Write(obj.LastChanged.Ticks);
				SerializeUtil.WriteStringNull(w, obj.DownloadPath);
			}
			w.Write(false);
		}

		public void Deserialize(BinaryReader r, int version)
		{
			status.Clear();
			while (r.ReadBoolean())
			{
				string messageID = r.ReadString();
				Status obj = new Status();
				obj.ArticleState = (ViewState)r.ReadByte();
				obj.ThreadState = (ViewState)r.ReadByte();
				obj.LastChanged = new DateTime(r.ReadInt64());
				obj.DownloadPath = SerializeUtil.ReadStringNull(r);
				status[messageID] = obj;
			}
		}

		public int SerializeVersion()
		{
			return 102;
		}

		public void SerializeClear()
		{
			status.Clear();
		}
		#endregion

		public class Status
		{
			public ViewState ArticleState;
			public ViewState ThreadState;
			public string DownloadPath;
			public DateTime LastChanged;
		}
		
		private class SortableStatus : System.IComparable
		{
			public string MessageID;
			public Status Status;
			
			public SortableStatus(string messageID, Status status)
			{
				MessageID = messageID;
				Status = status;
			}

			/// <summary>
			/// Ascending by LastChanged, so the least recently changed entries come first.
			/// </summary>
			public int CompareTo(Object o)
			{
				return this.Status.LastChanged.CompareTo(((SortableStatus) o).Status.LastChanged);
			}
		}
	}
}
