/*
 * Three stream modes numbered 0 to 2; NoBuffer is zero and thus the default.
 */
using System;

namespace NntpApp.util.bass {
	public enum BassStreamFileSystem {
		NoBuffer = 0,
		Buffer = 1,
		BufferPush = 2
	}
}
