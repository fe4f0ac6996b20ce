/*
 * Event handler in the sender-and-args pattern, carrying a PasswordRequiredEventArgs instance.
 */
namespace NntpApp.nntp.rar {
	public delegate void PasswordRequiredHandler(object sender, PasswordRequiredEventArgs e);
}
