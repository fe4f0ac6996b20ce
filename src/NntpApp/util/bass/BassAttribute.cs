/*
 * Attribute IDs; the Music values start at 256, with MusicVolChannel at 512 and MusicVolInstrument
 * at 768.
 */
namespace NntpApp.util.bass {
	public enum BassAttribute {
		Frequency = 1,
		Volume = 2,
		Pan = 3,
		EAXMix = 4,

		MusicAmplify = 256,
		MusicPanSep = 257,
		MusicPScaler = 258,
		MusicBPM = 259,
		MusicSpeed = 260,
		MusicVolGlobal = 261,
		MusicVolChannel = 512,
		MusicVolInstrument = 768
	}
}
