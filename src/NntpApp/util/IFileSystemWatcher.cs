/*
 * Mirrors the members of System.IO.FileSystemWatcher as an interface and is disposable like that
 * class.
 */
using System;
using System.IO;

namespace NntpApp.util
{
	public interface IFileSystemWatcher : IDisposable
	{
		string Filter { get; set; }
		bool IncludeSubdirectories { get; set; }
		bool EnableRaisingEvents { get; set; }

        /// <summary>
        /// These use the standard System.IO handler types, so existing FileSystemWatcher handlers
        /// fit unchanged.
        /// </summary>
        event FileSystemEventHandler Changed;
        event FileSystemEventHandler Created;
        event FileSystemEventHandler Deleted;
        event ErrorEventHandler Error;
        event RenamedEventHandler Renamed;

        string Path { get; set; }
        NotifyFilters NotifyFilter { get; set; }
	}
}
