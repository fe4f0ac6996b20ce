using System;
using System.Collections.Generic;

namespace NntpApp.nntp {
	/// <summary>The threads of a newsgroup held in the spool.</summary>
	public class GroupSummary {
		public List<Garnefen> Threads = new List<Garnefen>();
	}
}
