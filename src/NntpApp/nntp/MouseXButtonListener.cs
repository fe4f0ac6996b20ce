/*
 * Receives mouse extra-button events, with one flag each for X1 and X2.
 */
namespace NntpApp.nntp
{
	public interface MouseXButtonListener
	{
		void OnMouseXButton(bool isX1, bool isX2);
	}
}
