// Stand-in for an obfuscator's string class: the original decodes hidden strings from an
// encrypted table. This stand-in decodes nothing and returns the key number as text (58380 gives
// "58380"), so callers store and look up the keys themselves.
namespace NntpApp.forms {
	internal static class Res {
		public static string Key(int key) {
			return key.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
