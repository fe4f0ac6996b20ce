using System;

namespace NntpApp.nntp.autodl {
	public class DownloadTask {
	}
}
