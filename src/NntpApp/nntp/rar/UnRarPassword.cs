using System;

namespace NntpApp.nntp.rar {
	public class UnRarPassword {
	}
}
