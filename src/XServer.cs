// Stand-in for an obfuscator's string class (used as X.x("...", key)): the original decodes the
// hidden string from its argument. This stand-in decodes nothing and returns the key number as
// text (e.g. 452 gives "452").
internal static class XServer
{
	public static string x(string hidden, int key)
	{
		return key.ToString(System.Globalization.CultureInfo.InvariantCulture);
	}
}
