/*
 * Callback that receives a newsgroup name as its only argument.
 */
namespace NntpApp.nntp {
	public delegate void ClientUpdatedHandler(string newsgroup);
}
