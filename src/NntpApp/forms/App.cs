// Stand-in for an obfuscator's string class: the original decodes hidden strings given in
// encrypted form. This stand-in decodes nothing and returns the encrypted text unchanged, so it
// serves as a key of its own.
namespace NntpApp.forms {
	internal static class App {
		public static string L(string encrypted) {
			return encrypted;
		}
	}
}
