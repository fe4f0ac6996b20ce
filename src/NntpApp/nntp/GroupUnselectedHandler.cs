/*
 * Parameterless callback for an unselected group; no group is passed along.
 */
namespace NntpApp.nntp {
	public delegate void GroupUnselectedHandler();
}
