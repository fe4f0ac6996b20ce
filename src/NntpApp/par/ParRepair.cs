using System;

namespace NntpApp.par {
	public class ParRepair {
	}
}
