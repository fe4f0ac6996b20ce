/*
 * Round-trips one NZB file entry: NewzbinFileCreate.Export writes it, NewzbinFile.Load reads it
 * back, and each field set here is compared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.nntp.newzbin;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// An NZB file written by the export is read back by the import with every field.
	/// </summary>
	public class NzbTests
	{
		[Fact]
		public void ExportedNzbLoadsBack()
		{
			NewzbinFile.NFile file = new NewzbinFile.NFile();
			file.Poster = "poster <p@test>";
			// The quotes and ampersand must survive XML escaping when written and read back.
			file.Subject = "movie \"part\" & more (1/2)";
			// A UTC time converted to local time; the comparison after loading checks that the
			// same local time comes back.
			file.Date = new DateTime(2020, 3, 4, 5, 6, 7, DateTimeKind.Utc).ToLocalTime();
			file.Groups.Add("alt.binaries.test");
			file.Groups.Add("alt.binaries.other");
			for (int i = 1; i <= 2; i++) {
				NewzbinFile.NSegment seg = new NewzbinFile.NSegment();
				seg.Number = i;
				seg.Bytes = 1000 * i;
				seg.MessageID = "part" + i + "@test";
				file.Segments.Add(seg);
			}
			string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + NewzbinFile.NzbExtension);
			try {
				new NewzbinFileCreate().Export(new List<NewzbinFile.NFile> { file }, path);
				// The raw text must declare the NZB namespace on the root element.
				Assert.Contains("<nzb xmlns=\"http://www.newzbin.com/DTD/2003/nzb\">", File.ReadAllText(path));

				NewzbinFile loaded = new NewzbinFile();
				loaded.Load(path);
				NewzbinFile.NFile f = Assert.Single(loaded.Files);
				Assert.Equal(file.Poster, f.Poster);
				Assert.Equal(file.Subject, f.Subject);
				Assert.Equal(file.Date, f.Date);
				Assert.Equal(file.Groups, f.Groups);
				Assert.Equal(2, f.Segments.Count);
				// Segments[1] is the second segment, so its number 2, its 2000 bytes and its
				// message ID show that order and values are kept.
				Assert.Equal(2, f.Segments[1].Number);
				Assert.Equal(2000, f.Segments[1].Bytes);
				Assert.Equal("part2@test", f.Segments[1].MessageID);
			} finally {
				File.Delete(path);
			}
		}
	}
}
