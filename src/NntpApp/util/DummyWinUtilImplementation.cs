/*
 * Implements IWinUtilImplementation with members that do nothing: the void calls return at once,
 * and the queries give fixed answers of -1, false or a freshly constructed FileInformation.
 */
namespace NntpApp.util {
using System;
using System.IO;
using System.Windows.Forms;
using NntpApp.nntp;

public class DummyWinUtilImplementation: IWinUtilImplementation 
{
    public DummyWinUtilImplementation() {}
	
	public void OpenUrl(int WindowHandle, string Url, string Action, string Parameters) {}
	public void OpenFile(int WindowHandle, string Path, string Action) {}
	public void RevealFile(int WindowHandler, string path) {}
	/// <summary>
	/// Free space is reported as -1 for every directory, without looking at the disk.
	/// </summary>
	public long GetFreeDiskSpace(string Directory) { return -1; }
	
    public void SetBusy(Control Control, bool Busy) {}
	public void FlashWindow(Control Form, bool Invert) {}
	/// <summary>
	/// No file is touched; false is returned for every path.
	/// </summary>
	public bool DeleteFileUsingRecycleBin(string filePath) { return false; }
	public void PlaySystemSound(string Alias) {}
	public void PlaySoundByFile(string file) {}
	public bool IsFileTypeRegistered(string extension) { return false; }
	public FileInformation GetFileInfo(string path) { return new FileInformation(); }
}
}
