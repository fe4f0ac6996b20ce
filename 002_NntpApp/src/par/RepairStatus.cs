namespace NntpApp.par {
	/// <summary>
	/// NeedMoreInfo is zero, so a default RepairStatus means undecided.
	/// </summary>
	public enum RepairStatus {
		NeedMoreInfo,
		NeedMorePars,
		NoRepairNeeded,
		CanRepair,
		CanRename,
		CanRejoin,
		Repaired
	}
}
