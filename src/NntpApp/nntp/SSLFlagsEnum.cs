/*
 * Bit flags that combine, so IgnoreName | IgnoreRoot gives 3 and None is 0.
 */
using System;

namespace NntpApp.nntp {
	[Flags]
	public enum SSLFlagsEnum {
		None = 0,
		IgnoreName = 1,
		IgnoreRoot = 2,
		IgnoreAllErrors = 4
	}
}
