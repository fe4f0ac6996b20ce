/*
 * Works out each Garnefen row's layer from two sources: the pending DownloadGarneFen loaders kept
 * in _SearchFormDownloadGarneFenList, and the AutoDownloadManager tasks whose KnownThreadID string
 * equals the item's MessageID. A click on the download button starts a DownloadGarneFen and
 * records it by MessageID. Its Finished callback removes the entry, after which the manager's
 * tasks decide the state. Cancel either drops and cancels the pending loader or removes the item's
 * tasks.
 */
using System;
using System.Collections.Generic;

using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.controls.tablelayer
{
	public class GarnefenLayerElement : LayerElement<Garnefen>
	{
		/// <summary>
		/// One entry per MessageID while its file list is loading; the entry alone makes the row
		/// show a waiting bar and blocks a second download.
		/// </summary>
		private Dictionary<string, DownloadGarneFen> _SearchFormDownloadGarneFenList = new Dictionary<string, DownloadGarneFen>();

		public GarnefenLayerElement() {
		}

		protected override LayerElement<Garnefen>.State GetState(Garnefen Item)
		{
			if (this._SearchFormDownloadGarneFenList.ContainsKey(Item.MessageID)) {
				return LayerElement<Garnefen>.State.WaitingBar;
			}
			
			List<DownloadTask> downloads = this.GetTasks(Item.MessageID);
			// With no task, the download button appears only on the row under the mouse, and not
			// at all while no account is configured.
			if (downloads.Count == 0) {
				if (NntpApp.nntp.AppCommandsWindows.Instance.CheckAccountConfigured(false) == false) {
					return LayerElement<Garnefen>.State.Nothing;
				}
				return Item == this.Table.GetMouseOverItem() ? LayerElement<Garnefen>.State.DownloadButton : LayerElement<Garnefen>.State.Nothing;
			}

			// Only the first matching task decides the state, even if several match.
			DownloadTask download = downloads[0];
			// A paused task, or a connecting one while the app is paused, shows as waiting rather
			// than as progress.
			if (download.Pause || (AppEvents.IsPaused && download.State == DownloadState.Connecting))
			{
				return LayerElement<Garnefen>.State.WaitingBar;
			}
			switch (download.State)
			{
				case DownloadState.New:
				case DownloadState.Queued:
				case DownloadState.LoadingFileList:
				{
					return LayerElement<Garnefen>.State.WaitingBar;
				}
				case DownloadState.Connecting:
				{
					// A connecting task shows progress only while it is running; it stays a
					// waiting bar while downloads are not allowed and it is waiting.
					if (ServerPermission.DownloadAllowed == false && download.IsWaiting) {
						return LayerElement<Garnefen>.State.WaitingBar;
					}
					return download.IsRunning ? LayerElement<Garnefen>.State.ProgressBar : LayerElement<Garnefen>.State.WaitingBar;
				}
				case DownloadState.Downloading:
				case DownloadState.Repairing:
				{
					return LayerElement<Garnefen>.State.ProgressBar;
				}
				case DownloadState.Finished:
				case DownloadState.Stopped:
				{
					return LayerElement<Garnefen>.State.ShowFilesButton;
				}
				default:
				{
					return LayerElement<Garnefen>.State.Nothing;
				}
			}
		}

		protected override int GetProgress(Garnefen Item)
		{
			List<DownloadTask> tasks = this.GetTasks(Item.MessageID);
			// Reports the progress of the first task that is connecting, downloading or repairing,
			// and 0 if none is.
			for (int i = 0; i < tasks.Count; i++)
			{
				if (tasks[i].State == DownloadState.Connecting || tasks[i].State == DownloadState.Repairing || tasks[i].State == DownloadState.Downloading )
				{
					return tasks[i].Progress;
				}
			}
			return 0;
		}

		protected override void DownloadItem(Garnefen Item)
		{
			// Ignored while a loader is pending or tasks already exist, so repeated clicks do not
			// start a second download.
			if (_SearchFormDownloadGarneFenList.ContainsKey(Item.MessageID) || this.GetTasks(Item.MessageID).Count != 0)
			{
				return;
			}
			DownloadGarneFen downloadGarneFen = new DownloadGarneFen(Item);
			downloadGarneFen.Finished += new DownloadGarneFen.FinishedDelegate(AutoDownloadGarneFen_Finished);
			this._SearchFormDownloadGarneFenList[downloadGarneFen.MessageID] = downloadGarneFen;
			downloadGarneFen.Start();
		}

		protected override void ShowFiles(Garnefen Item)
		{
			// All finished output folders are opened first, then every existing par file is passed
			// to the repair manager.
			List<DownloadTask> tasks = this.GetTasks(Item.MessageID);
			for (int i = 0; i < tasks.Count; i++)
			{
				DownloadTask downloadTask = tasks[i];
				if (downloadTask.State == DownloadState.Finished && downloadTask.OutFolder != null) {
					WinUtil.OpenFile(downloadTask.OutFolder);
				}
			}
			for (int j = 0; j < tasks.Count; j++)
			{
				DownloadTask downloadTask2 = tasks[j];
				if (FileUtil.ExistsFile(downloadTask2.ParFile)) {
					NntpApp.par.Par2RepairManager.Instance.Open(downloadTask2.ParFile, null);
				}
			}
		}

		protected override void CancelDownload(Garnefen Item)
		{
			// A still-loading download is removed from the map before Cancel, so the row stops
			// counting it as pending and its task-start step returns early.
			if (this._SearchFormDownloadGarneFenList.ContainsKey(Item.MessageID))
			{
				DownloadGarneFen downloadGarneFen = this._SearchFormDownloadGarneFenList[Item.MessageID];
				this._SearchFormDownloadGarneFenList.Remove(downloadGarneFen.MessageID);
				downloadGarneFen.Cancel();
				return;
			}
			List<DownloadTask> tasks = this.GetTasks(Item.MessageID);
			for (int i = 0; i < tasks.Count; i++)
			{
				AutoDownloadManager.Instance.RemoveTask(tasks[i], true);
			}
		}

		private void AutoDownloadGarneFen_Finished(DownloadGarneFen DownloadGarneFen)
		{
			this._SearchFormDownloadGarneFenList.Remove(DownloadGarneFen.MessageID);
		}

		private List<DownloadTask> GetTasks(string MessageId)
		{
			// Scans the manager's whole task list on each call, and GetState calls this for every
			// visible row on each refresh.
			List<DownloadTask> tasks = AutoDownloadManager.Instance.GetTasks();
			List<DownloadTask> result = new List<DownloadTask>();
			for (int i = 0; i < tasks.Count; i++)
			{
				DownloadTask downloadTask = tasks[i];
				if (downloadTask.KnownThreadID.ToString() == MessageId)
				{
					result.Add(downloadTask);
				}
			}
			return result;
		}
	}
}
