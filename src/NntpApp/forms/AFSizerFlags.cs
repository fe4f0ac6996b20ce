/*
 * Sizer options as separate bits, so several can be combined with bitwise or.
 */
using System;

namespace NntpApp.forms
{
	[Flags]
	public enum AFSizerFlags
	{
		Expand = 1,
		Shaped = 2,
		FixedMinSize = 4,
		ReserveSpaceEvenIfHidden = 8
	}
}
