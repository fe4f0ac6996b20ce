/*
 * Groups four callbacks in one struct; a default instance has all of them null.
 */
namespace NntpApp.util.bass {
	public struct BassFileProcs {
		public BassFileCloseProc Close;
		public BassFileLenProc GetLength;
		public BassFileReadProc Read;
		public BassFileSeekProc Seek;
	}
}
