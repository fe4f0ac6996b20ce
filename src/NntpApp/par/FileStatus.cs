namespace NntpApp.par {
	/// <summary>
	/// Unknown is zero, so a default FileStatus means not yet determined. The states after Found
	/// came later; the other names are aliases of the states they mean.
	/// </summary>
	public enum FileStatus {
		Unknown,
		Missing,
		Incomplete,
		Renamed,
		Complete,
		Found,
		Damaged,
		Recoverable,
		Recovered,
		NotOwned,
		EmptyFile,
		MISSING = Missing,
		NotExisting = Missing,
		Server = Missing,
		Local = Found,
		FOUND = Found,
		Verified = Complete,
		COMPLETE = Complete,
		Ok = Complete,
		CORRUPT = Damaged,
		RECOVERABLE = Recoverable,
		RECOVERED = Recovered,
		NOTOWNED = NotOwned,
		EMPTYFILE = EmptyFile,
		ZeroSize = EmptyFile
	}
}
