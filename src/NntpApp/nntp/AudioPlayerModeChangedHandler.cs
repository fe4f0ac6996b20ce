/*
 * Callback that receives the AudioPlayerObject whose mode has changed.
 */
using NntpApp.nntp.audio;

namespace NntpApp.nntp {
	public delegate void AudioPlayerModeChangedHandler(AudioPlayerObject audio);
}
