using System;

namespace NntpApp.nntp.newzbin {
	public class NewzbinFile {
	}
}
