/*
 * Runs the system's par2 tool to build a recovery set for a 100000-byte random file in a new
 * temporary folder, then damages, replaces or renames that file. Each test subscribes to
 * Par2Repair.StatusChanged before calling InitialScan and then Repair, and keeps the status,
 * needed bytes or file list that the callback passes. The assertions compare those kept values,
 * and the rebuilt file, with the original array. Each test instance creates the folder and the
 * file, and Dispose deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using NntpApp.par;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Checks and repairs through the system's par2 program: a damaged file is found damaged and
	/// repaired; with too little recovery data the set reports it needs more.
	/// </summary>
	public class ParRepairTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so every test gets its own folder and par2
		/// files.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "par-" + Guid.NewGuid().ToString("N"));
		private readonly byte[] data = new byte[100000];

		public ParRepairTests()
		{
			Directory.CreateDirectory(folder);
			// The fixed seed gives the same content on every run, so a failing case reproduces
			// with the same bytes.
			new Random(7).NextBytes(data);
			File.WriteAllBytes(Path.Combine(folder, "data.bin"), data);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		private void CreatePar2(int redundancyPercent, string options = "")
		{
			// The options are added straight after the percentage. CreatePar2(100, " -b20") gives
			// "create -q -r100 -b20 data.par2 data.bin", so options must start with a space. The
			// relative file names resolve against WorkingDirectory.
			Process p = Process.Start(new ProcessStartInfo("par2", "create -q -r" + redundancyPercent + options + " data.par2 data.bin") {
				UseShellExecute = false, WorkingDirectory = folder, RedirectStandardOutput = true });
			// The output is read to its end before WaitForExit, so the child cannot block on a
			// full output pipe.
			p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			Assert.Equal(0, p.ExitCode);
		}

		private void Damage(int offset, int length)
		{
			using (FileStream fs = new FileStream(Path.Combine(folder, "data.bin"), FileMode.Open)) {
				fs.Position = offset;
				// Zeroes the range in place without changing the file length; Damage(5000, 300)
				// clears bytes 5000 to 5299.
				fs.Write(new byte[length], 0, length);
			}
		}

		[Fact]
		public void DamagedFileIsRepaired()
		{
			CreatePar2(10);
			Damage(5000, 300);
			Par2Repair repair = new Par2Repair(Path.Combine(folder, "data.par2"));
			List<RepairStatus> states = new List<RepairStatus>();
			List<FileDescription> files = null;
			// Statuses are kept in arrival order, so states[0] comes from the scan and states[1]
			// from the repair.
			repair.StatusChanged += delegate(RepairStatus status, long needed, List<FileDescription> descs, long found) {
				states.Add(status);
				files = descs;
			};

			repair.InitialScan();
			Assert.Equal(RepairStatus.CanRepair, states[0]);
			// Assert.Single also fails if the set lists more than one file.
			Assert.Equal(FileStatus.Incomplete, Assert.Single(files).Status);

			repair.Repair();
			Assert.Equal(RepairStatus.Repaired, states[1]);
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "data.bin")));
		}

		/// <summary>A file of the set that holds none of its blocks is damaged, and its repair offered.</summary>
		[Fact]
		public void FileWithNoneOfItsDataIsRepaired()
		{
			// With 100% redundancy and 20 blocks, par2 writes enough recovery data to rebuild the
			// whole file.
			CreatePar2(100, " -b20");
			// One character in place of the data leaves none of the original blocks in the file.
			File.WriteAllText(Path.Combine(folder, "data.bin"), "x");
			Par2Repair repair = new Par2Repair(Path.Combine(folder, "data.par2"));
			RepairStatus state = RepairStatus.NeedMoreInfo;
			List<FileDescription> files = null;
			repair.StatusChanged += delegate(RepairStatus status, long needed, List<FileDescription> descs, long found) {
				state = status;
				files = descs;
			};
			repair.InitialScan();
			Assert.Equal(RepairStatus.CanRepair, state);
			Assert.Equal(FileStatus.Incomplete, Assert.Single(files).Status);
			repair.Repair();
			// files holds the last reported list, whose single entry must read Complete after the
			// repair.
			Assert.Equal(FileStatus.Complete, Assert.Single(files).Status);
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "data.bin")));
		}

		[Fact]
		public void TooLittleRecoveryDataNeedsMorePars()
		{
			// 1% recovery data cannot cover 20000 zeroed bytes (a fifth of the file), so the scan
			// must ask for more and report a positive byte count.
			CreatePar2(1);
			Damage(0, 20000);
			Par2Repair repair = new Par2Repair(Path.Combine(folder, "data.par2"));
			RepairStatus state = RepairStatus.NeedMoreInfo;
			long neededBytes = 0;
			repair.StatusChanged += delegate(RepairStatus status, long needed, List<FileDescription> descs, long found) {
				state = status;
				neededBytes = needed;
			};
			repair.InitialScan();
			Assert.Equal(RepairStatus.NeedMorePars, state);
			Assert.True(neededBytes > 0);
		}

		/// <summary>A file written as .incomplete beside the set is scanned for its blocks.</summary>
		[Fact]
		public void IncompleteFileBesideTheSetIsScanned()
		{
			CreatePar2(10);
			Damage(5000, 300);
			// Only the .incomplete name exists, so the blocks must be found there, and Repair must
			// write data.bin.
			File.Move(Path.Combine(folder, "data.bin"), Path.Combine(folder, "data.bin.incomplete"));
			Par2Repair repair = new Par2Repair(Path.Combine(folder, "data.par2"));
			RepairStatus state = RepairStatus.NeedMoreInfo;
			repair.StatusChanged += delegate(RepairStatus status, long needed, List<FileDescription> descs, long found) { state = status; };
			repair.InitialScan();
			Assert.Equal(RepairStatus.CanRepair, state);
			repair.Repair();
			Assert.Equal(data, File.ReadAllBytes(Path.Combine(folder, "data.bin")));
		}

		/// <summary>The list first reported follows the files' states, as the repair screen keeps it.</summary>
		[Fact]
		public void FirstReportedListFollowsTheRepair()
		{
			CreatePar2(10);
			Damage(5000, 300);
			Par2Repair repair = new Par2Repair(Path.Combine(folder, "data.par2"));
			List<FileDescription> first = null;
			repair.StatusChanged += delegate(RepairStatus status, long needed, List<FileDescription> descs, long found) {
				// Only the first list reference is kept, so the later Complete shows that the
				// repair updates the entries of that same list.
				if (first == null) first = descs;
			};
			repair.InitialScan();
			Assert.Equal(FileStatus.Incomplete, Assert.Single(first).Status);
			repair.Repair();
			Assert.Equal(FileStatus.Complete, Assert.Single(first).Status);
		}

		/// <summary>Each file carries its size, unknown (-1) while it is not there.</summary>
		[Fact]
		public void ReportedFilesCarryTheirSize()
		{
			CreatePar2(10);
			File.Move(Path.Combine(folder, "data.bin"), Path.Combine(folder, "data.bin.incomplete"));
			Par2Repair repair = new Par2Repair(Path.Combine(folder, "data.par2"));
			List<FileDescription> files = null;
			repair.StatusChanged += delegate(RepairStatus status, long needed, List<FileDescription> descs, long found) { files = descs; };
			repair.InitialScan();
			// data.bin is absent, so its size is -1 until Repair writes it back at 100000 bytes.
			Assert.Equal(-1, Assert.Single(files).FileLength);
			repair.Repair();
			Assert.Equal(data.Length, Assert.Single(files).FileLength);
		}
	}
}
