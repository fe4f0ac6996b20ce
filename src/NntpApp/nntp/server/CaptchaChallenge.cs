namespace NntpApp.nntp.server
{
	/// <summary>
	/// Carries the PNG image to show and the hash to send back with the answer.
	/// </summary>
	public class CaptchaChallenge
	{
		// <summary>Bild at fremvise captchaen</summary>
		public byte[] ImageDataPNG;

		// <summary>Securecode der skal indgaa i svaret ved validering</summary>
		public string ChallengeHash;
	}
}
