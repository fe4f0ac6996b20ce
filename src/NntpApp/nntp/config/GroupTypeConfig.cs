/*
 * Holds one category's download settings: an optional folder (null means none) and two subfolder
 * flags.
 */
namespace NntpApp.nntp.config {
	/// <summary>
	/// Configuration for a group type.
	/// </summary>
	public class GroupTypeConfig {
		public string Folder;
		public bool SubGarnefen;
		public bool SubNewsgroup;

		public GroupTypeConfig() {
		}

		public GroupTypeConfig ShallowCopy() {
			return (GroupTypeConfig) MemberwiseClone();
		}

		/// <summary>
		/// Since string is immutable and the flags are bools, the copy holds the same values as
		/// ShallowCopy.
		/// </summary>
		public GroupTypeConfig DeepCopy() {
			GroupTypeConfig result = (GroupTypeConfig) MemberwiseClone();
			result.Folder = Folder;
			result.SubGarnefen = SubGarnefen;
			result.SubNewsgroup = SubNewsgroup;
			return result;
		}
	}
}
