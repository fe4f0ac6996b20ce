using System;

namespace NntpApp.nntp.autodl {
	public class DownloadWizardUtil {
	}
}
