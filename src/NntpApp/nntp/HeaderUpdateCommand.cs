namespace NntpApp.nntp {
	/// <summary>
	/// None is the fourth member, so its underlying value is 3. The other names are aliases of the
	/// commands they mean.
	/// </summary>
	public enum HeaderUpdateCommand {
		NewHeaders,
		MoreHeaders,
		AllHeaders,
		None,
		INIT = NewHeaders,
		MISSING = MoreHeaders,
		FILL = AllHeaders,
		IDLE = None
	}
}
