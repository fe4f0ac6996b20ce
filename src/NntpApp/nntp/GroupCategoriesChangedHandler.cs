/*
 * Parameterless callback for group category changes; it passes no details to handlers.
 */
namespace NntpApp.nntp {
	public delegate void GroupCategoriesChangedHandler();
}
