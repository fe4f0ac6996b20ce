using System;

namespace NntpApp.par {
	public class Par2Repair {
	}
}
