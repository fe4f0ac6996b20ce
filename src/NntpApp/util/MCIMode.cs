/*
 * States of a Windows MCI media device, plus Unknown.
 */
namespace NntpApp.util
{
	public enum MCIMode
	{
		NotReady,
		Paused,
		Playing,
		Stopped,
		Recording,
		Seeking,
		Unknown
	}
}
