/*
 * Checks two static helpers of ServerNfo: PreprocessNfoFile turns raw NFO bytes into text, and
 * IsNfoFile recognises a file name by its extension.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.nntp.server;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// NFO files: known by their extension, their text decoded from code page 437.
	/// </summary>
	public class NfoTests
	{
		[Theory]
		[InlineData(new byte[] { 0xC9, 0xCD, 0xBB, 0x0D, 0x0A, 0xC8, 0xCD, 0xBC }, "╔═╗\r\n╚═╝")]
		[InlineData(new byte[] { 0xB0, 0xB1, 0xB2, 0xDB, 0x20, 0x81, 0xE1 }, "░▒▓█ üß")]
		[InlineData(new byte[] { 0xEF, 0xBB, 0xBF, 0xE2, 0x95, 0x94, 0x41 }, "╔A")]
		public void NfoTextIsDecodedFromCodePage437(byte[] data, string text)
		{
			Assert.Equal(text, ServerNfo.PreprocessNfoFile(data));
		}

		[Theory]
		[InlineData("release.nfo", true)]
		[InlineData("C:/x/RELEASE.NFO", true)]
		[InlineData("release.nfo.txt", false)]
		[InlineData("info.txt", false)]
		public void NfoFilesAreKnownByTheirExtension(string name, bool isNfo)
		{
			// The cases show that the match ignores case and any folder in the name, and that only
			// the last extension counts, so release.nfo.txt is not an NFO file.
			Assert.Equal(isNfo, ServerNfo.IsNfoFile(name));
		}
	}
}
