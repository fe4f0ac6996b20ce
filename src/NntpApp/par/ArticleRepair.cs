using System;

namespace NntpApp.par {
	/// <summary>
	/// Checks and repairs a set whose files were downloaded from posts (see ParRepair).
	/// </summary>
	public class ArticleRepair : ParRepair {
		public ArticleRepair(string parFile) : base(parFile) {
		}
	}
}
