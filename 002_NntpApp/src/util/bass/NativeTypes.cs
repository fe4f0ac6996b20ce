/*
 * Numeric codes exchanged with the native audio library. The Bass wrapper casts these enums to int
 * or uint on the way in, and casts error and activity results back. Because of those casts, every
 * value has to equal its native counterpart, so each one is written out rather than left to
 * automatic numbering.
 */
namespace NntpApp.util.bass
{
	public enum BassErrorCode
	{
		/** All is OK */
		OK = 0,
		MEM = 1,
		FILEOPEN = 2,
		DRIVER = 3,
		BUFLOST = 4,
		HANDLE = 5,
		FORMAT = 6,
		POSITION = 7,
		INIT = 8,
		START = 9,
		SSL = 10,
		VERSION = 11,
		NONET = 12,
		TIMEOUT = 13,
		FILEFORM = 14,
		SPEAKER = 15,
		VERSIOND3D = 16,
		NODS = 17,
		DEVICE = 18,
		NOTFILE = 19,
		DXVERSIONUPDATE = 20,
		NOHWD3D = 21,
		NOTAVAIL2 = 22,
		CDTRACK = 23,
		/// <summary>
		/// Several members share a value (37 here, and 1000 to 1003 below). Converting such a value
		/// back to a name, as GetErrorDescription does with ToString, may give any of the aliases.
		/// </summary>
		NOTAVAIL0 = 37,
		NOTAVAIL = 37,
		CREATE = 41,
		NOTAVAIL1 = 42,
		REINIT = 43,
		SAMERATE = 44,
		WMA_LICENSE = 1000,
		WMA_WM9 = 1001,
		WMA_DENIED = 1002,
		WMA_INDIVIDUAL = 1003,
		AAC_NO_PLUGIN = 1000,
		MULTIPLE = 1003,
		ADDON_CANCEL = 1000,
		ADDON_MIDDLE = 1001,
		ADDON_NEW = 1002,
		UNKNOWN = -1
	}

	public enum BassSyncMode : uint
	{
		POS = 0,
		TIME = 1,
		END = 2,
		STALL = 4,
		DOWNLOAD = 5,
		FREE = 8,
		META = 16,
		SLIDE = 17,
		STALL_C = 18,
		SETPOS = 19,
		OGG_CHANGE = 24,
		/// <summary>
		/// It occupies only the high bit, so it can be ORed with the other members, which all fit
		/// in the low bits, without overlap.
		/// </summary>
		ONETIME = 0x80000000
	}

	public enum BassActive
	{
		STOPPED = 0,
		PLAYING = 1,
		STALLED = 2,
		PAUSED = 3
	}

	public enum BassFilePos
	{
		TOTAL = 0,
		FILESIZE = 2,
		BUFFER = 5,
		CONNECTED = 6
	}

	public enum BassStreamFileSystem
	{
		NOBUFFER = 0,
		BUFFER = 1,
		BUFFERPUSH = 2
	}

	public enum BassAttribute
	{
		FREQ = 1,
		Volume = 2,
		PAN = 3,
		EAXMIX = 4,
		NOBUFFER = 5,
		NORAMP = 6,
		SRC = 8,
		NET_RESUME = 9,
		SCANINFO = 10,
		NORAMPIN = 11,
		BUFFER = 12,
		WMA = 0x10000,
		TAGS = 0x11000,
		MUSIC = 0x12000,
		MUSIC_PAN = 0x12001,
		MUSIC_VOL_GLOBAL = 0x12002,
		MUSIC_VOL_CHAN = 0x12100,
		MUSIC_INST_VOLS = 0x12200,
		MUSIC_SPEED = 0x12302,
		MUSIC_BPM = 0x12303,
		MUSIC_VOL = 2
	}
}
