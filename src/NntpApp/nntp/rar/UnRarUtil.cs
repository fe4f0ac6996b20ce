using System;

namespace NntpApp.nntp.rar {
	public class UnRarUtil {
	}
}
