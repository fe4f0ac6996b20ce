// Stand-in for an obfuscator's string class: the original holds hidden strings under short
// field names. This stand-in decodes nothing: each field is its own name as text (e.g. jjx gives
// "jjx"), the same way the other string class stand-ins return their keys.
namespace NntpApp.nntp.watch
{
	internal static class msgs
	{
		internal static class mr
		{
			public const string Mh = "Mh";
			public const string MhL = "MhL";
			public const string iTN = "iTN";
			public const string iTh = "iTh";
			public const string jj1 = "jj1";
			public const string jjx = "jjx";
			public const string jkB = "jkB";
			public const string jkT = "jkT";
			public const string jkf = "jkf";
			public const string jkz = "jkz";
			public const string jlH = "jlH";
			public const string jlY = "jlY";
			public const string jlx = "jlx";
			public const string jmB = "jmB";
			public const string jmR = "jmR";
			public const string jmn = "jmn";
			public const string jnB = "jnB";
			public const string jnR = "jnR";
			public const string jnn = "jnn";
			public const string jon = "jon";
			public const string jpB = "jpB";
			public const string jpR = "jpR";
			public const string jqb = "jqb";
			public const string jqr = "jqr";
			public const string jrD = "jrD";
			public const string jrr = "jrr";
			public const string jsf = "jsf";
			public const string jsp = "jsp";
		}
	}
}
