using System;

namespace NntpApp.par {
	/// <summary>Checks and repairs a PAR 1.0 set (see ParRepair; par2cmdline reads both).</summary>
	public class Par1Repair : ParRepair {
		public Par1Repair(string parFile) : base(parFile) {
		}
	}
}
