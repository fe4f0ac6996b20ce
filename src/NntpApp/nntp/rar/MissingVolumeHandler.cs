/*
 * Event handler in the sender-and-args pattern, carrying a MissingVolumeEventArgs instance.
 */
namespace NntpApp.nntp.rar {
	public delegate void MissingVolumeHandler(object sender, MissingVolumeEventArgs e);
}
