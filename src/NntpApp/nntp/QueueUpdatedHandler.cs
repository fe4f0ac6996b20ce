/*
 * Parameterless callback for queue updates; handlers must read the queue elsewhere.
 */
namespace NntpApp.nntp {
	public delegate void QueueUpdatedHandler();
}
