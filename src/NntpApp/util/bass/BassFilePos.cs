/*
 * Position kinds; Current and Decode both equal 0, so they are the same value.
 */
using System;

namespace NntpApp.util.bass {
	public enum BassFilePos {
		Current = 0,
		Decode = 0,
		Download = 1,
		End = 2,
		Start = 3,
		Connected = 4,
		Buffer = 5,
		Socket = 6
	}
}
