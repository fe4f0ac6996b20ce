using System;

namespace NntpApp.par {
	/// <summary>Checks and repairs a PAR2 set (see ParRepair).</summary>
	public class Par2Repair : ParRepair {
		public Par2Repair(string parFile) : base(parFile) {
		}
	}
}
