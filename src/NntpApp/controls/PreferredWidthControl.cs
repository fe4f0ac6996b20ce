/*
 * Lets a control report the width it prefers, as an int.
 */
namespace NntpApp.controls
{
	public interface PreferredWidthControl
	{
		int GetPreferredWidth();
	}
}
