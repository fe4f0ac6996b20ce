using System;

namespace NntpApp.nntp {
	public class DownloadProgress {
	}
}
