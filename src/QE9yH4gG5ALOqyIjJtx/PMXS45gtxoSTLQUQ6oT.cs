// Stand-in for an obfuscator's string class: the original's call readies its table of hidden
// strings. This stand-in holds no table and decodes nothing, so the call has nothing to do.
namespace QE9yH4gG5ALOqyIjJtx
{
	internal static class PMXS45gtxoSTLQUQ6oT
	{
		public static void nx0ZINvzYMsYd()
		{
		}
	}
}
