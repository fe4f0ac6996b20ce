using System;
using System.Runtime.InteropServices;

namespace NntpApp.util
{
	/// <summary>
	/// A file operation of the Windows shell (shell32's SHFileOperation): the operation, its flags
	/// and the source path. WindowsWinUtilImplementation deletes into the recycle bin with it.
	/// </summary>
	public class InteropSHFileOperation
	{
		public enum FO_Func : uint
		{
			FO_DELETE = 3
		}

		/// <summary>
		/// The flags of the operation (FILEOP_FLAGS), one field each.
		/// </summary>
		public class FILEOP_FLAGS
		{
			public bool FOF_SILENT;
			public bool FOF_NOCONFIRMATION;
			public bool FOF_ALLOWUNDO;
			public bool FOF_NOCONFIRMMKDIR;

			public ushort Flag
			{
				get
				{
					return (ushort)((FOF_SILENT ? 0x0004 : 0) | (FOF_NOCONFIRMATION ? 0x0010 : 0)
						| (FOF_ALLOWUNDO ? 0x0040 : 0) | (FOF_NOCONFIRMMKDIR ? 0x0200 : 0));
				}
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct SHFILEOPSTRUCT
		{
			public IntPtr hwnd;
			public FO_Func wFunc;
			public string pFrom;
			public string pTo;
			public ushort fFlags;
			public int fAnyOperationsAborted;
			public IntPtr hNameMappings;
			public string lpszProgressTitle;
		}

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		private static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

		public FO_Func wFunc;
		public FILEOP_FLAGS fFlags = new FILEOP_FLAGS();
		public string pFrom;

		/// <summary>
		/// Runs the operation; true when it succeeded and was not aborted. The shell reads the
		/// path list up to two nulls.
		/// </summary>
		public bool Execute()
		{
			SHFILEOPSTRUCT op = new SHFILEOPSTRUCT();
			op.wFunc = wFunc;
			op.pFrom = pFrom + "\0\0";
			op.fFlags = fFlags.Flag;
			return SHFileOperation(ref op) == 0 && op.fAnyOperationsAborted == 0;
		}
	}
}
