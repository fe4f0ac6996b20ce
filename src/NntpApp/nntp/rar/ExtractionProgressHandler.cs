/*
 * Event handler in the sender-and-args pattern, carrying an ExtractionProgressEventArgs instance.
 */
namespace NntpApp.nntp.rar {
	public delegate void ExtractionProgressHandler(object sender, ExtractionProgressEventArgs e);
}
