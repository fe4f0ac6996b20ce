/*
 * Holds the version string that ZalraDorPartner copies into its version field.
 */
namespace NntpApp {
	public class NntpAppVersion {

		public const string Version = "5.62";

	}
}
