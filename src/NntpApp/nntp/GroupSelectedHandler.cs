/*
 * Callback that receives the Newsgroup object that has just been selected.
 */
namespace NntpApp.nntp {
	public delegate void GroupSelectedHandler(Newsgroup group);
}
