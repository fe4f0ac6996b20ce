/*
 * Event handler in the sender-and-args pattern, carrying a DataAvailableEventArgs instance.
 */
namespace NntpApp.nntp.rar {
	public delegate void DataAvailableHandler(object sender, DataAvailableEventArgs e);
}
