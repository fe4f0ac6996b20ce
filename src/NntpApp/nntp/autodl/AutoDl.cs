/*
 * Defines a named folder destination with value equality, and a holder that mirrors the latest
 * status a PAR2, PAR1 or article repair reports through its StatusChanged event, so callers can
 * poll whether the files can be fixed.
 */
using System.IO;
using System.Net.Sockets;
using System.Collections.Generic;
using NntpCore;
using NntpApp.nntp;
using NntpApp.par;

namespace NntpApp.nntp.autodl
{
	public class FolderTarget
	{
		public string Name;
		public string Path;

		public FolderTarget() {}

		public override string ToString()
		{
			return Name;
		}

		public override bool Equals(object obj)
		{
			FolderTarget that = obj as FolderTarget;

			// Both Name and Path must match, so two targets with the same Name but different Path
			// are unequal.
			return that != null && that.Name == this.Name && that.Path == this.Path;
		}

		public override int GetHashCode()
		{
			// Hashes both fields Equals compares, so equal targets give equal hashes.
			return Name.GetHashCode() ^ Path.GetHashCode();
		}
	}

	public class ParRepairStatus
	{
		public RepairStatus Status;
		public long         NeededRepairBytes;
		public List<FileDescription> FileDescriptions;
		public long         FoundRecoveryBytes;

		public ParRepairStatus(Par2Repair repair)
		{
			// Starts as NeedMoreInfo with no file list until the repair first raises
			// StatusChanged.
			this.Status             = RepairStatus.NeedMoreInfo;
			this.NeededRepairBytes  = 0;
			this.FileDescriptions   = null;
			this.FoundRecoveryBytes = 0;

			repair.StatusChanged += repair_StatusChanged;
		}

		public ParRepairStatus(Par1Repair repair)
		{
			this.Status             = RepairStatus.NeedMoreInfo;
			this.NeededRepairBytes  = 0;
			this.FileDescriptions   = null;
			this.FoundRecoveryBytes = 0;

			repair.StatusChanged    += repair_StatusChanged;
		}

		public ParRepairStatus(ArticleRepair repair)
		{
			this.Status             = RepairStatus.NeedMoreInfo;
			this.NeededRepairBytes  = 0;
			this.FileDescriptions   = null;
			this.FoundRecoveryBytes = 0;

			repair.StatusChanged += repair_StatusChanged;
		}

		/// <summary>
		/// Overwrites all four fields on each event, so only the latest report is kept.
		/// </summary>
		private void repair_StatusChanged(RepairStatus status, 
			long neededRepairBytes, 
			List<FileDescription> fileDescriptions,
			long foundRecoveryBytes)
		{
			this.Status = status;
			this.NeededRepairBytes = neededRepairBytes;
			this.FileDescriptions  = fileDescriptions;
			this.FoundRecoveryBytes = foundRecoveryBytes;
		}

		/// <summary>
		/// Only CanRepair, CanRename and CanRejoin give true; NeedMoreInfo and any other status
		/// give false.
		/// </summary>
		public bool CanFix()
		{
			return Status == RepairStatus.CanRepair ||
				Status == RepairStatus.CanRename ||
				Status == RepairStatus.CanRejoin;
		}
	}
}
