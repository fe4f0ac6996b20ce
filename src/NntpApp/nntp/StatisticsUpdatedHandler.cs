/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace NntpApp.nntp {
	public delegate void StatisticsUpdatedHandler();
}
