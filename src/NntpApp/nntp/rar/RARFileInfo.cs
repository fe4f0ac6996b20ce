using System;

namespace NntpApp.nntp.rar {
	/// <summary>One entry of an archive as the archive lists it.</summary>
	public class RARFileInfo {
		public string FileName;
		public long UnpackedSize;
		public bool IsDirectory;
		internal bool IsEncrypted;
		internal bool IsStored;
		internal long DataOffset;
		internal long DataLength;
		internal int Index;
	}
}
