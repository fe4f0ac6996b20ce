/*
 * Drives a table layer's per-row download control for uploads by choosing which widget to draw and
 * acting on its clicks. A row is linked to work through its GarnefenID as text. At first that link
 * is a pending DownloadGarneFen held in the dictionary below; later it is the DownloadTask entries
 * in AutoDownloadManager whose KnownThreadID has the same text. DownloadItem starts a lookup and
 * its Finished event drops it from the dictionary, after which the row's state, progress, file and
 * cancel actions read the manager's task list.
 */
using System.Collections.Generic;
using NntpApp.nntp.autodl;
using NntpApp.nntp.upload;
using NntpApp.par;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.server;

namespace NntpApp.controls.tablelayer {
  
  public class UploadLayerElement : LayerElement<Upload> {
    
    //searchform
    private Dictionary<string, DownloadGarneFen> _SearchFormDownloadGarneFenList = new Dictionary<string,DownloadGarneFen>();

    public UploadLayerElement(){}

    protected override State GetState(Upload Item){
      if(Item.IsRSS) return State.Nothing;

      string GarnefenMessageID = GetGarnefenMessageID(Item);
      if(_SearchFormDownloadGarneFenList.ContainsKey(GarnefenMessageID)) return State.WaitingBar;

      List<DownloadTask> Tasks = GetTasks(GarnefenMessageID);
      if(Tasks.Count == 0) {
        if(!AppCommandsWindows.Instance.CheckAccountConfigured(false)) return State.Nothing;
        // With no tasks, the button appears only once an account is configured and only on the row
        // under the mouse.
        return Item == Table.GetMouseOverItem() ? State.DownloadButton : State.Nothing;
      }

      // Only the first matching task decides the state, and any later matches are ignored here.
      DownloadTask Task = Tasks[0];
      if(Task.Pause || (AppEvents.IsPaused && Task.State == DownloadState.WaitingForDownload)) return State.WaitingBar;
      switch(Task.State){
        case DownloadState.WaitingForUpload:
        case DownloadState.WaitingForWeb:
        case DownloadState.ConfirmDowloadFolder: return State.WaitingBar;
        case DownloadState.WaitingForDownload: { 
          // A queued task stays on the waiting bar while the server permission disallows
          // downloads. Otherwise it shows progress only once it is running.
          if(!ServerPermission.DownloadAllowed && Task.IsWaiting) return State.WaitingBar;
          return Task.IsRunning ? State.ProgressBar : State.WaitingBar;
        }
        case DownloadState.Downloading: 
        case DownloadState.ParCheck: return State.ProgressBar;
        case DownloadState.PartiallyComplete: 
        case DownloadState.Completed: return State.ShowFilesButton;
        default: return State.Nothing;
      }
    }

    protected override int GetProgress(Upload Item) {
      List<DownloadTask> Tasks = GetTasks(GetGarnefenMessageID(Item));
      for(int x = 0; x < Tasks.Count; x++) {
        // The first task found in an active state supplies the progress, so a completed task
        // earlier in the list does not hide a later running one. If no task is active, the result
        // is 0.
        if(Tasks[x].State == DownloadState.WaitingForDownload || Tasks[x].State == DownloadState.ParCheck || Tasks[x].State == DownloadState.Downloading) return Tasks[x].Progress;
      }
      return 0;
    }

    protected override void DownloadItem(Upload Item) {
      string GarnefenMessageID = GetGarnefenMessageID(Item);
      // Returning early when a lookup is pending or tasks already exist stops repeated clicks from
      // starting a second download for the same row.
      if(_SearchFormDownloadGarneFenList.ContainsKey(GarnefenMessageID) || GetTasks(GarnefenMessageID).Count > 0) return;

      DownloadGarneFen downloader = new DownloadGarneFen(Item.ToGarnefen());
      downloader.Finished += AutoDownloadGarneFen_Finished;
      _SearchFormDownloadGarneFenList[downloader.MessageID] = downloader;
      downloader.Start();
    }

    protected override void ShowFiles(Upload Item) {
      List<DownloadTask> Tasks = GetTasks(GetGarnefenMessageID(Item));

      // show out folder
      for(int x = 0; x < Tasks.Count; x++) {
        DownloadTask Task = Tasks[x];
        if(Task.State == DownloadState.Completed && Task.OutFolder != null) WinUtil.OpenFile(Task.OutFolder);
      }

      // reopen repaired files
      for(int x = 0; x < Tasks.Count; x++) {
        DownloadTask Task = Tasks[x];
        if(FileUtil.ExistsFile(Task.ParFile)) Par2RepairManager.Instance.Open(Task.ParFile, null);
      }
    }


    protected override void CancelDownload(Upload Item) {
      string GarnefenMessageID = GetGarnefenMessageID(Item);

      // A pending lookup is cancelled and dropped. The manager's tasks are removed only when no
      // lookup is pending.
      if(_SearchFormDownloadGarneFenList.ContainsKey(GarnefenMessageID)) {
        DownloadGarneFen downloader = _SearchFormDownloadGarneFenList[GarnefenMessageID];
        _SearchFormDownloadGarneFenList.Remove(downloader.MessageID);
        downloader.Cancel();
      }else {
        List<DownloadTask> Tasks = GetTasks(GarnefenMessageID);
        for(int x = 0; x < Tasks.Count; x++) AutoDownloadManager.Instance.RemoveTask(Tasks[x], true);
      }
    }

    private string GetGarnefenMessageID(Upload Item) {
      return Item.GarnefenID.ToString();
    }

    private void AutoDownloadGarneFen_Finished(DownloadGarneFen DownloadGarneFen) {
      _SearchFormDownloadGarneFenList.Remove(DownloadGarneFen.MessageID);
    }

    private List<DownloadTask> GetTasks(string MessageId) {
      List<DownloadTask> AllTasks = AutoDownloadManager.Instance.GetTasks();
      List<DownloadTask> Tasks = new List<DownloadTask>();
      for(int x = 0; x < AllTasks.Count; x++) {
        DownloadTask Task = AllTasks[x];
        // Matching compares string forms, so a GarnefenID of 42 matches any task whose
        // KnownThreadID renders as "42".
        if(Task.KnownThreadID.ToString() == MessageId) Tasks.Add(Task);
      }
      return Tasks;
    }

  }
}
