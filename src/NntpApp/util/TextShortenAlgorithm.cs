/*
 * Text shortening choices; Default is zero, so an unset value uses Default.
 */
namespace NntpApp.util {
	public enum TextShortenAlgorithm {
		Default,
		Newsgroup,
		NewsgroupAB
	}
}
