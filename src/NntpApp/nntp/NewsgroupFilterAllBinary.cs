/*
 * Admits the groups IsBinary counts as binary: those the index gives preset category IDs, or whose
 * name has a binaries-like part.
 */
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// Every group that carries binaries.
	/// </summary>
	public class NewsgroupFilterAllBinary : NewsgroupFilter
	{
		public override bool Filter(Newsgroup group, bool isNew)
		{
			return IsBinary(group);
		}

		public override XImage GetIcon()
		{
			return XImage.BinOther;
		}

		public override string ToString()
		{
			return XResource.Section("Newsgroup Filter")["all_binary"];
		}
	}
}
