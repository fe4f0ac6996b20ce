/*
 * Callback that receives an AudioPlayerInfo describing the audio player's status.
 */
using NntpApp.nntp.audio;

namespace NntpApp.nntp {
	public delegate void AudioPlayerStatusChangedHandler(AudioPlayerInfo info);
}
