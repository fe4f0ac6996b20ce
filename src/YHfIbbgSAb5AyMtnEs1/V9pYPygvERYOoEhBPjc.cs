// Stand-in for an obfuscator's string class: the original decodes hidden strings from an
// encrypted table. This stand-in decodes nothing and returns the key number as text, so
// callers compare and store the keys themselves (e.g. 1190 gives "1190").
namespace YHfIbbgSAb5AyMtnEs1
{
	internal static class V9pYPygvERYOoEhBPjc
	{
		public static string wYrgR3A55(int key)
		{
			return key.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
