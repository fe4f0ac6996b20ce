using System;

namespace NntpApp.par {
	public class Par1Repair {
	}
}
