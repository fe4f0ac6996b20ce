/*
 * Alignment choices for layout, numbered from 1, so zero matches no member.
 */
using System;

namespace NntpApp.forms
{
	[Flags]
	public enum AFAlignment
	{
		AlignCenter = 1,
		AlignLeft = 2,
		AlignTop = 3,
		AlignRight = 4,
		AlignBottom = 5,
		AlignCenterVertical = 6,
		AlignCenterHorizontal	= 7
	}
}
