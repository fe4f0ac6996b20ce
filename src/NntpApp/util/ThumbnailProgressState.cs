/*
 * Taskbar progress states passed to SetProgressState; each value except NoProgress is a separate
 * single bit.
 */
namespace NntpApp.util
{
	public enum ThumbnailProgressState
	{
		NoProgress = 0,
		Indeterminate = 1,
		Normal = 2,
		Error = 4,
		Paused = 8
	}
}
