/*
 * Event handler in the sender-and-args pattern, carrying a NewVolumeEventArgs instance.
 */
namespace NntpApp.nntp.rar {
	public delegate void NewVolumeHandler(object sender, NewVolumeEventArgs e);
}
