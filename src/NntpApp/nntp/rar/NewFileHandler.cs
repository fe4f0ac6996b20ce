/*
 * Event handler in the sender-and-args pattern, carrying a NewFileEventArgs instance.
 */
namespace NntpApp.nntp.rar {
	public delegate void NewFileHandler(object sender, NewFileEventArgs e);
}
