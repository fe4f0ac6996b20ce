/*
 * Checks that FileUtil.CheckEmptyFolder, given the path of a deleted file, removes the empty
 * folders above it. It stops at a folder that still holds a file, or at the configured download
 * folder.
 */
using System;
using System.IO;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	public class DownloadFolderTests
	{
		[Fact]
		public void CheckEmptyFolderRemovesEmptyFoldersUpToTheDownloadFolder()
		{
			string dl = Path.Combine(Path.GetTempPath(), "dl" + Guid.NewGuid().ToString("N"));
			string old = NntpApp.nntp.AppConfig.Instance.GetString("DownloadFolder");
			// The download folder setting points at a fresh temp folder for this test. The finally
			// block puts the old value back and deletes the tree.
			NntpApp.nntp.AppConfig.Instance.Set("DownloadFolder", dl);
			try {
				string kept = Path.Combine(dl, "tv", "kept.txt");
				string gone = Path.Combine(dl, "tv", "show", "s1", "e1.avi");
				Directory.CreateDirectory(Path.GetDirectoryName(gone));
				File.WriteAllText(kept, "");
				File.WriteAllText(gone, "");

				File.Delete(gone);
				// Here tv still holds kept.txt, so only show and s1 go. Once kept.txt is deleted,
				// tv goes too, but dl, the download folder itself, stays.
				FileUtil.CheckEmptyFolder(gone);
				Assert.False(Directory.Exists(Path.Combine(dl, "tv", "show")));
				Assert.True(File.Exists(kept));

				File.Delete(kept);
				FileUtil.CheckEmptyFolder(kept);
				Assert.False(Directory.Exists(Path.Combine(dl, "tv")));
				Assert.True(Directory.Exists(dl));
			} finally {
				NntpApp.nntp.AppConfig.Instance.Set("DownloadFolder", old);
				Directory.Delete(dl, true);
			}
		}
	}
}
