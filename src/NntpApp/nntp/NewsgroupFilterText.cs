/*
 * Admits exactly the groups the binary filter rejects, so the two split any list; a null group
 * counts as text.
 */
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// Every discussion group (no binaries).
	/// </summary>
	public class NewsgroupFilterText : NewsgroupFilter
	{
		public override bool Filter(Newsgroup group, bool isNew)
		{
			return !IsBinary(group);
		}

		public override XImage GetIcon()
		{
			return XImage.TypeText;
		}

		public override string ToString()
		{
			return XResource.Section("Newsgroup Filter")["all_text"];
		}
	}
}
