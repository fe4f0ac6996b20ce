/*
 * Pins the path and name helpers of FileNameUtil. They split a path into folder, name and
 * extension, classify names by extension, clean titles into file names and pick a free name in a
 * folder.
 */
using System;
using System.IO;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	public class FileNameUtilTests
	{
		/// <summary>
		/// Both separators are taken and the folder keeps its trailing separator. The extension is
		/// lower-cased, so Movie.AVI gives .avi while the name keeps its case. A bare name has an
		/// empty folder and an empty extension.
		/// </summary>
		[Theory]
		[InlineData(@"C:\dl\tv\show.part01.rar", @"C:\dl\tv\", "show.part01.rar", "show.part01", ".rar")]
		[InlineData("/home/u/dl/Movie.AVI", "/home/u/dl/", "Movie.AVI", "Movie", ".avi")]
		[InlineData("readme", "", "readme", "readme", "")]
		public void PathParts(string path, string folder, string name, string withoutExt, string ext)
		{
			Assert.Equal(folder, FileNameUtil.GetFolder(path));
			Assert.Equal(name, FileNameUtil.GetFilenameWithoutFolder(path));
			Assert.Equal(withoutExt, FileNameUtil.GetFilenameWithoutExtension(path));
			Assert.Equal(ext, FileNameUtil.GetExtension(path));
		}

		[Fact]
		public void FolderAndNameJoinBackToThePath()
		{
			string path = "/a/b/c.par2";
			Assert.Equal(path, FileNameUtil.GetFolder(path) + FileNameUtil.GetFilenameWithoutFolder(path));
		}

		/// <summary>
		/// Only the extension after the last dot counts, in any case. The volumes are .rar, .r or
		/// .s with two digits, and .001, so x.rar.txt and the one-digit x.r1 are not volumes.
		/// </summary>
		[Theory]
		[InlineData("x.rar", true)]
		[InlineData("x.part01.RAR", true)]
		[InlineData("x.r00", true)]
		[InlineData("x.s12", true)]
		[InlineData("x.zip", false)]
		[InlineData("x.rar.txt", false)]
		[InlineData("x.r1", false)]
		[InlineData("x.001", true)]
		public void ArchiveFilesAreRarVolumes(string name, bool expected)
		{
			Assert.Equal(expected, FileNameUtil.IsArchiveFile(name));
		}

		[Theory]
		[InlineData("a.JPG", true)]
		[InlineData("a.png", true)]
		[InlineData("a.nfo", false)]
		public void ImageFiles(string name, bool expected)
		{
			Assert.Equal(expected, FileNameUtil.IsImageFile(name));
		}

		/// <summary>
		/// A bare extension such as .exe counts as well as a full name, and the empty string is not
		/// dangerous.
		/// </summary>
		[Theory]
		[InlineData("setup.exe", true)]
		[InlineData(".exe", true)]
		[InlineData("run.BAT", true)]
		[InlineData("movie.avi", false)]
		[InlineData("", false)]
		public void DangerousTypesFromNameOrExtension(string s, bool expected)
		{
			Assert.Equal(expected, FileNameUtil.IsDangerousType(s));
		}

		[Theory]
		[InlineData("list.NZB", "nzb", true)]
		[InlineData("list.nzb", ".nzb", true)]
		[InlineData("listnzb", "nzb", false)]
		public void IsExtensionTakesExtensionWithOrWithoutDot(string name, string ext, bool expected)
		{
			Assert.Equal(expected, FileNameUtil.IsExtension(name, ext));
		}

		/// <summary>
		/// Colon, slash, quote and tab each become an underscore, and trailing dots and spaces are
		/// cut, so "name. . " ends as "name".
		/// </summary>
		[Theory]
		[InlineData("Show: Part 1/2 \"HD\"", "Show_ Part 1_2 _HD_")]
		[InlineData("name. . ", "name")]
		[InlineData("a\tb", "a_b")]
		public void DownloadFilenamesLoseForbiddenCharacters(string title, string expected)
		{
			Assert.Equal(expected, FileNameUtil.FixDownloadFilename(title));
		}

		/// <summary>
		/// A free name comes back joined to the folder. Once that name is taken, " (2)" goes in
		/// before the extension.
		/// </summary>
		[Fact]
		public void MakeUniqueNumbersTakenNames()
		{
			string dir = Path.Combine(Path.GetTempPath(), "fnu" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try {
				Assert.Equal(Path.Combine(dir, "a.txt"), FileNameUtil.MakeUnique(dir, "a.txt"));
				File.WriteAllText(Path.Combine(dir, "a.txt"), "");
				Assert.Equal(Path.Combine(dir, "a (2).txt"), FileNameUtil.MakeUnique(dir, "a.txt"));
			} finally {
				Directory.Delete(dir, true);
			}
		}
	}
}
