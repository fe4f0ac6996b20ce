/*
 * Parameterless callback for partner info changes; it passes no details to handlers.
 */
namespace NntpApp.nntp {
	public delegate void PartnerInfoChangedHandler();
}
