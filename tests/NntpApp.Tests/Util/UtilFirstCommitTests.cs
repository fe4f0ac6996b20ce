/*
 * Tests DateUtil's min and max, the default of TextShortenAlgorithm, and SerializeUtil's saving
 * and loading of a SerializeObject. A small Counter records what the loader did to it.
 */
using System;
using System.IO;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The first commit's util files (DateUtil, TextShortenAlgorithm, SerializeObject) with the
	/// helpers that serve them.
	/// </summary>
	public class UtilFirstCommitTests
	{
		[Fact]
		public void DateUtilGivesTheFirstOnEqualDates()
		{
			// The values a and b differ only in Kind, which DateTime equality ignores, so they are
			// equal. Both Min and Max must then return the first argument.
			DateTime a = new DateTime(2020, 5, 1, 0, 0, 0, DateTimeKind.Utc);
			DateTime b = new DateTime(2020, 5, 1, 0, 0, 0, DateTimeKind.Local);
			Assert.Equal(DateTimeKind.Utc, DateUtil.Min(a, b).Kind);
			Assert.Equal(DateTimeKind.Utc, DateUtil.Max(a, b).Kind);
			Assert.Equal(new DateTime(2021, 1, 1), DateUtil.Max(new DateTime(2021, 1, 1), new DateTime(2020, 1, 1)));
		}

		[Fact]
		public void UnsetShortenAlgorithmIsDefault()
		{
			Assert.Equal(TextShortenAlgorithm.Default, default(TextShortenAlgorithm));
		}

		/// <summary>
		/// Counter records the version passed to Deserialize and whether SerializeClear ran, so the
		/// tests can see which path Load took.
		/// </summary>
		private class Counter : SerializeObject
		{
			public string Name = "x";
			public string Note;
			public int ReadVersion = -1;
			public bool Cleared;

			public void Serialize(BinaryWriter w)
			{
				SerializeUtil.WriteStringNull(w, Name);
				SerializeUtil.WriteStringNull(w, Note);
			}

			public void Deserialize(BinaryReader r, int version)
			{
				ReadVersion = version;
				Name = r.ReadString();
				Note = SerializeUtil.ReadStringNull(r);
			}

			public int SerializeVersion()
			{
				// Save is expected to store this number and Load to pass it back as the version,
				// which the round-trip test checks.
				return 102;
			}

			public void SerializeClear()
			{
				Cleared = true;
				Name = null;
			}
		}

		private static string TempFile()
		{
			return Path.Combine(Path.GetTempPath(), "ser" + Guid.NewGuid().ToString("N"));
		}

		[Fact]
		public void SerializeObjectRoundTripsWithItsVersion()
		{
			string file = TempFile();
			try {
				Counter c = new Counter();
				c.Name = "abc";
				SerializeUtil.Save(c, file, true);
				Counter d = new Counter();
				SerializeUtil.Load(d, file, false);
				Assert.Equal(102, d.ReadVersion);
				Assert.Equal("abc", d.Name);
				Assert.Null(d.Note);
				Assert.False(d.Cleared);
			} finally {
				File.Delete(file);
			}
		}

		/// <summary>
		/// Load on a file that does not exist, and on two bytes that are no valid record, is
		/// expected to call SerializeClear instead of throwing.
		/// </summary>
		[Fact]
		public void MissingOrBrokenFileClearsTheObject()
		{
			string file = TempFile();
			Counter c = new Counter();
			SerializeUtil.Load(c, file, false);
			Assert.True(c.Cleared);

			File.WriteAllBytes(file, new byte[] { 1, 2 });
			try {
				Counter d = new Counter();
				SerializeUtil.Load(d, file, false);
				Assert.True(d.Cleared);
			} finally {
				File.Delete(file);
			}
		}

		[Fact]
		public void BackupIsReadWhenTheFileIsBroken()
		{
			string file = TempFile();
			try {
				Counter c = new Counter();
				c.Name = "first";
				SerializeUtil.Save(c, file, true);
				c.Name = "second";
				SerializeUtil.Save(c, file, true);
				// The second save is expected to keep the first content in file + ".bak". With the
				// main file cut to one byte, Load with true reads that backup.
				File.WriteAllBytes(file, new byte[] { 1 });
				Counter d = new Counter();
				SerializeUtil.Load(d, file, true);
				Assert.Equal("first", d.Name);
			} finally {
				File.Delete(file);
				File.Delete(file + ".bak");
			}
		}
	}
}
