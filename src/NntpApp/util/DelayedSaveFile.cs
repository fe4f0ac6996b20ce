/*
 * Names four files for delayed saving; TransferList is zero and thus the default.
 */
namespace NntpApp.util {
	public enum DelayedSaveFile {
		TransferList,
		NewsgroupList,
		ConfigFile,
		ArticleStatus
	}
}
