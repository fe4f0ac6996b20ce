namespace NntpApp.par {
	/// <summary>
	/// NeedMoreInfo is zero, so a default RepairStatus means undecided. The states after Repaired
	/// came later; the other names are aliases of the states they mean.
	/// </summary>
	public enum RepairStatus {
		NeedMoreInfo,
		NeedMorePars,
		NoRepairNeeded,
		CanRepair,
		CanRename,
		CanRejoin,
		Repaired,
		Searching,
		RepairFailed,
		TooManyNeeded = NeedMorePars,
		TooManyDamaged = NeedMorePars,
		NothingDamaged = NoRepairNeeded,
		NothingNeeded = CanRepair
	}
}
