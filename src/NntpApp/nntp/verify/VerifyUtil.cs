using System;

namespace NntpApp.nntp.verify {
	public class VerifyUtil {
	}
}
