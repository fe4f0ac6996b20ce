/*
 * Playback states numbered 0 to 3; Stopped is zero and thus the default.
 */
namespace NntpApp.util.bass {
	public enum BassActive {
		Stopped = 0,
		Playing = 1,
		Stalled = 2,
		Paused = 3
	}
}
