namespace NntpApp.util {

using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;

using NntpApp.nntp;

/// <summary>
/// Keeps the configured download folder under a file-system watcher and mirrors file arrivals,
/// renames and deletions into DownloadHistory. A background thread brings the watcher back once a
/// deleted folder exists again.
/// </summary>
public class DownloadFolderWatcher 
{
      /// <summary>
      /// Assigned only by Initialize; stays null until then.
      /// </summary>
      public static DownloadFolderWatcher Instance = null;
    
      IFileSystemWatcher watcher = null; 
      string downloadFolder = null;
      bool threadStopped = false;
      Thread thread;
      AutoResetEvent threadSemaphore = new AutoResetEvent(false);
      /// <summary>
      /// Paths already reported to DownloadHistory, so a repeated Created event for the same path
      /// adds it only once. Guarded by lock(this).
      /// </summary>
      List<string> seenFiles = new List<string>();
      /// <summary>
      /// Caches the correctly cased form of each folder so every new file does not rescan all of
      /// its ancestor folders.
      /// </summary>
      Map<string, string> folderToCurrentName = new Map<string, string>();
      
      private DownloadFolderWatcher() 
      {
            // start background thread to listen for when the download folder exists;
            // when the thread notices this, it causes us to create a FileSystemWatcher
            // on the download folder.  if the download folder disappears,
            // this thread then starts listening again.
            thread = ThreadUtil.StartThread("DownloadFolderWatcher_WatchForAvailability", 
                new ThreadStart(WatchForDownloadFolderBecomeAvailable));
            
            // on changes to the download folder, either briefly notice its existence
            // to start the background thread (above), or restart the background thread.
            AppEvents.DownloadFolderChanged += delegate(DownloadFolderMessage message) {
                // DownloadFolderChangedWatchNow is raised by the availability thread once the
                // folder exists again, so both messages rebuild the watcher.
                if (message == DownloadFolderMessage.DownloadFolderChanged 
                    || message == DownloadFolderMessage.DownloadFolderChangedWatchNow) 
                {
                    if (message == DownloadFolderMessage.DownloadFolderChangedWatchNow) {
                        lock(this) { downloadFolder = null; }
                    }
                    Init(AppConfig.Instance.GetDownloadFolder());
                }
                // Wakes the availability thread, which then polls every two seconds until the
                // folder is back.
                if (message == DownloadFolderMessage.DownloadFolderDeleted) {
                    threadSemaphore.Set();
                }
            };
      }
 
      public static void Initialize() {
            // The instance must be built before Init, because the availability thread and the
            // event subscription start inside the constructor.
            Instance = AppEvents.InitSingleton<DownloadFolderWatcher>(new DownloadFolderWatcher());
            Instance.Init();
      }

      public void Init() {
            Init(AppConfig.Instance.GetDownloadFolder());
      }
   
      private void Init(string newDownloadFolder) {
            AppLog.Log("DownloadFolderWatcher.Init(" + StringUtil.Dump(newDownloadFolder) + ")");
            // An empty setting leaves any existing watcher in place.
            if (StringUtil.IsEmpty(newDownloadFolder)) return;
         
            try {
                  lock(this) {
                  // Returning early avoids tearing down and recreating a watcher for the same
                  // folder on every change message.
                  if (downloadFolder == newDownloadFolder) return;
                  downloadFolder = Path.GetFullPath(newDownloadFolder);
                  // The old watcher must go before the new one is made, so events from the
                  // previous folder can no longer reach the handlers.
                  DisposeWatcher();

                  try {
                        // ensure exists
                        FileUtil.CreateDownloadFolder(downloadFolder);
                  } catch (Exception e) {
                        // A failure to create the folder is only logged; creating the watcher
                        // below may still throw, and the outer handler then discards it.
                        AppLog.Log("Creating download folder", e);
                  }

                  watcher = PlatformSpecificNntpApp.Instance.CreateFileSystemWatcher();
                  watcher.Path = downloadFolder;
                  watcher.IncludeSubdirectories = true;
                  // Only name and directory events are watched; content writes raise nothing here.
                  watcher.NotifyFilter = NotifyFilters.FileName|NotifyFilters.DirectoryName;
                  watcher.Created += new FileSystemEventHandler(watcher_Created);
                  watcher.Deleted += new FileSystemEventHandler(watcher_Deleted);
                  watcher.Renamed += new RenamedEventHandler(watcher_Renamed);
                  watcher.EnableRaisingEvents = true;
                  }
            } catch (Exception e) {
                  AppLog.Log(e);
                  // Leaves no partly configured watcher behind after a failure.
                  DisposeWatcher();
            }
      }
      
      public void Exit() {
            // The flag is set before the wake-up, so the thread sees it right after WaitOne or
            // Sleep returns.
            threadStopped = true;
            threadSemaphore.Set();
            if (thread != null) {
                  // Interrupt breaks the thread out of its two-second Sleep.
                  thread.Interrupt();
            }
      }

      private void DisposeWatcher() {
            if (watcher != null) {
                  try {
                        // Events are switched off before Dispose so no handler runs on a watcher
                        // that is being torn down. Each step's errors are swallowed so that
                        // clearing the field always happens.
                        watcher.EnableRaisingEvents = false;
                  } catch (Exception) {}

                  try {
                        watcher.Dispose();
                  } catch (Exception) {}
                  watcher = null;
            }
      }

      
      // this function runs in the DownloadFolderWatcher_WatchForAvailability
      // thread, and its purpose is to wait until the download folder exists.
      // (when the download folder does exist, the function then waits
      // for the folder to be deleted).
      private void WatchForDownloadFolderBecomeAvailable() {
            // The thread starts out blocked and polls only after a DownloadFolderDeleted message.
            bool waitImmediately = true;
            while (!threadStopped) {
                  if (waitImmediately) {
                  	threadSemaphore.WaitOne();
                  	waitImmediately = false;
                  } else {
                  	Thread.Sleep(2000);
                  }
                 
                  if (threadStopped) break;
                  AppLog.Log("DownloadFolderWatcher.WatchForDownloadFolderBecomeAvailable: waiting for download folder to become available");

                  try {
                  string dir = AppConfig.Instance.GetDownloadFolder();
                  if (Directory.Exists(dir)) {
                        // this causes the main thread to invoke Init()
                        AppEvents.FireDownloadFolderChanged(DownloadFolderMessage.DownloadFolderChangedWatchNow);
                        // Once the folder is found, the thread goes back to blocking until the
                        // next deletion.
                        waitImmediately = true;
                  }
                  } catch (Exception e) {
                      AppLog.Log(e);
                  }
            }
      }
      
      private void watcher_Created(object sender, FileSystemEventArgs e) {
            Created(e.FullPath);
      }
      
      private void watcher_Deleted(object sender, FileSystemEventArgs e) {
            Deleted(e.FullPath);
      }
      
      private void watcher_Renamed(object sender, RenamedEventArgs e) {
            // A rename is handled as a delete of the old path followed by a create of the new one,
            // so seenFiles and the history follow the new name.
            Deleted(e.OldFullPath);
            Created(e.FullPath);
            try {
                  if (Directory.Exists(e.FullPath)) {
                        foreach (string f in Directory.GetFiles(e.FullPath, "*", SearchOption.AllDirectories)) {
                              Created(f);
                        }
                  }
            } catch (Exception ex) {
                  AppLog.Log(ex);
            }
      }
      

      // this has two causes -- one is that we explicitly want to make the folder,
      // because someone offers to download a long path in which only short parts
      // of the path exist; the second is because the app itself creates the folder.
      // (also, watcher_Created happens when the mac os desktop finder browser
      // creates a new folder to which the user gives a new name, something we don't
      // need to worry about.)
      private void Created(string path) {
            try {
            if (IsIgnoredFile(path)) return;
            lock(this) {
            // Only files are recorded; directories, and files already gone again (renamed at
            // once), are skipped: the watcher raises its events late, out of order and on
            // several threads, so the file is looked at under the lock the deletion takes too.
            if (!File.Exists(path)) return; // nothing to do
            
                if (!seenFiles.Contains(path)) {
                    seenFiles.Add(path);
                    DownloadHistory.Instance.AddFile(FixLowerUppercase(path));
                    FireEvent();
                }
            }
            } catch (Exception e) {
                 AppLog.Log(e);
            }
      }
      
      
      private void Deleted(string path) {
            try {
            if (IsIgnoredFile(path)) return;
            lock(this) {
            // A file written anew under the name (par2 repair) before this late event keeps its row.
            if (File.Exists(path)) return;
            
            // This exact comparison relies on downloadFolder being the full path set by Init.
            if (path.Equals(downloadFolder)) {
                  // user deleted the entire download folder (or an ancestor -- but the
                  // latter presumably doesn't happen since the app relaunches the folder when it's deleted)
                  AppEvents.FireDownloadFolderChanged(DownloadFolderMessage.DownloadFolderDeleted);
                  return;
            }
            
                seenFiles.Remove(path);

                // erase all files beneath this path
                string prefix = path + Path.DirectorySeparatorChar;
                for (int i = 0; i < seenFiles.Count; i++) {
                    if (seenFiles[i].StartsWith(prefix)) {
                        seenFiles.RemoveAt(i);
                        // Steps back after RemoveAt so the element shifted into slot i is not
                        // skipped.
                        i--;
                    }
                }

                DownloadHistory.Instance.Remove(path);
                FileUtil.CheckEmptyFolder(path);
                FireEvent();
            }
            } catch (Exception e) {
                 AppLog.Log(e);
            }
      }
      
      private string FixLowerUppercase(string path) {
      	// FileSystemWatcher only tells us the lowercase version of
      	// the full path name; so we need to figure out how the folders
      	// are actually upper/lowercased
            try {
      	string folder = FixLowerUppercaseFolder(FileNameUtil.GetFolder(path));
      	// A file no longer listed (renamed or deleted at once) keeps the path it was reported with.
      	foreach(string actual in Directory.GetFiles(folder)) {
      		if (String.Compare(actual, path, true) == 0) {
      			return actual;
      		}
      	}
      	return path;
            } catch (Exception e) {
                  AppLog.Log(e);
                  return path;
            }
      }

      private string FixLowerUppercaseFolder(string folder) {
      	if (folderToCurrentName.ContainsKey(folder)) {
      		return folderToCurrentName[folder];
      	} else {
      		string old = folder;
      		// A path of three characters or fewer, such as "c:\", is treated as a drive root and
      		// upper-cased.
      		if (folder.Length <= 3) {
      			folder = folder.ToUpper();
      		} else {
      			// Searching from Length-2 skips the trailing separator, which this code expects on
      			// folder paths. For "c:\a\b\" it finds the separator before "b".
      			int n = folder.LastIndexOf('\\', folder.Length - 2);
      			if (n != -1) {
      				string parent = FixLowerUppercaseFolder(folder.Substring(0, n));
				// The trailing separator is dropped so the name can be compared with the entries
				// from Directory.GetDirectories.
				string folderRelName = folder.Substring(0, folder.Length - 1);
      				foreach(string dir in Directory.GetDirectories(parent)) {
					if (String.Compare(dir, folderRelName, true) == 0) {
						folder = dir;
						break;
					}
      				}
      			}
      		}
      		// The result is cached even when no match was found, so the input form is reused
      		// later.
      		folderToCurrentName[old] = folder;
      		return folder;
      	}
      }
      
      private bool IsIgnoredFile(string path) {
            // Files ending in .tmp are never recorded or removed from the history.
            return path == null || path.EndsWith(".tmp");
      }
      
      // a new file has been downloaded into the download folder.
      // cause event "DownloadFolderChanged" to fire on the EventDispatcher
      // thread.
      private void FireEvent() {
            AppEvents.FireDownloadFolderChanged(DownloadFolderMessage.DownloadFolderContentsChanged);
      }
}
}
