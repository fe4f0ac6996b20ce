// Stand-in for an obfuscator's string class: the original decodes hidden strings from an
// encrypted table. This stand-in decodes nothing and returns the key number as text
// (e.g. 82978 gives "82978").
namespace OiEotqmwC3ERfK8R5yV
{
	internal static class o2KG2cmYu3u14DduILv
	{
		public static string kTlmLjfeC(int key)
		{
			return key.ToString(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
