/*
 * Tests FileUtil's move of a file to the trash and its filter that drops missing entries from a
 * list of files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	public class FileUtilTests
	{
		/// <summary>
		/// With XDG_DATA_HOME pointed at a temp folder, the file goes to its Trash/files. A
		/// Trash/info/&lt;name&gt;.trashinfo record holds Path= and the old path. A second call on
		/// the gone file returns false.
		/// </summary>
		[Fact]
		public void DeleteRecycleBinMovesTheFileToTheTrash()
		{
			string home = Path.Combine(Path.GetTempPath(), "trash" + Guid.NewGuid().ToString("N"));
			string old = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
			try {
				Directory.CreateDirectory(home);
				string file = Path.Combine(home, "gone.txt");
				File.WriteAllText(file, "x");
				Assert.True(FileUtil.DeleteRecycleBin(file));
				Assert.False(File.Exists(file));
				Assert.True(File.Exists(Path.Combine(home, "Trash/files/gone.txt")));
				Assert.Contains("Path=" + file, File.ReadAllText(Path.Combine(home, "Trash/info/gone.txt.trashinfo")));
				Assert.False(FileUtil.DeleteRecycleBin(file));
			} finally {
				Environment.SetEnvironmentVariable("XDG_DATA_HOME", old);
				Directory.Delete(home, true);
			}
		}

		[Fact]
		public void RemoveNonExistingFilesKeepsOrderOfExistingOnes()
		{
			string a = Path.GetTempFileName(), b = Path.GetTempFileName();
			try {
				// The list mixes a missing name and a null among existing files. Both are dropped,
				// and b stays ahead of a.
				List<string> list = new List<string> { b, a + ".none", a, null };
				Assert.Equal(new[] { b, a }, FileUtil.RemoveNonExistingFiles(list));
			} finally {
				File.Delete(a);
				File.Delete(b);
			}
		}
	}
}
