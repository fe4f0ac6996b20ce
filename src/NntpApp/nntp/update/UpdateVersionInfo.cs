using System;
using NntpApp.util;

namespace NntpApp.nntp.update
{
	/// <summary>
	/// A release the service offers: its version, the program variant and release type it is
	/// for, where to get it and how big its setup is. UpdateOnlyIfOlder, when set, is the version
	/// below which it is offered at all.
	/// </summary>
	public class UpdateVersionInfo
	{
		#region Fields
		public string Version;
		public ProgramVariant Variant;
		public ReleaseType ReleaseType;
		public string UpdateURL;
		public long SetupSize;
		public string UpdateOnlyIfOlder;
		public DateTime Created;
		public DateTime LastModified;
		#endregion

		public UpdateVersionInfo() {}

		#region Properties
		/// <summary>
		/// Whether this release is newer than the running program.
		/// </summary>
		public bool IsNewerThanCurrentVersion {
			get {
				Version mine = typeof(UpdateVersionInfo).Assembly.GetName().Version;
				Version other;
				if (Version == null || !System.Version.TryParse(Version, out other)) {
					return false;
				}
				return other > mine;
			}
		}
		#endregion
	}
}
