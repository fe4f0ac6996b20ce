using System;

namespace NntpApp.nntp.audio {
	public class PreviewingFiles {
	}
}
