/*
 * Error codes by explicit value; numbers such as 10 to 13 and 15 to 17 are absent, so casting an
 * unlisted integer gives an unnamed value rather than an exception.
 */
namespace NntpApp.util.bass {
	public enum BassErrorCode {
		/// <summary>
		/// All is OK
		/// </summary>
		OK = 0,
		ERROR_MEM = 1,
		ERROR_FILEOPEN = 2,
		ERROR_DRIVER = 3,
		ERROR_BUFLOST = 4,
		ERROR_HANDLE = 5,
		ERROR_FORMAT = 6,
		ERROR_POSITION = 7,
		ERROR_INIT = 8,
		ERROR_START = 9,
		ERROR_ALREADY = 14,
		ERROR_NOCHAN = 18,
		ERROR_ILLTYPE = 19,
		ERROR_ILLPARAM = 20,
		ERROR_NO3D = 21,
		ERROR_NOEAX = 22,
		ERROR_DEVICE = 23,
		ERROR_NOPLAY = 24,
		ERROR_FREQ = 25,
		ERROR_NOTFILE = 27,
		ERROR_NOHW = 29,
		ERROR_EMPTY = 31,
		ERROR_NONET = 32,
		ERROR_CREATE = 33,
		ERROR_NOFX = 34,
		ERROR_NOTAVAIL = 37,
		ERROR_DECODE = 38,
		ERROR_DX = 39,
		ERROR_TIMEOUT = 40,
		ERROR_FILEFORM = 41,
		ERROR_SPEAKER = 42,
		ERROR_VERSION = 43,
		ERROR_CODEC = 44,
		ERROR_ENDED = 45,
		/// <summary>
		/// The only negative member, kept apart from the positive codes.
		/// </summary>
		ERROR_UNKNOWN = -1
	}
}
