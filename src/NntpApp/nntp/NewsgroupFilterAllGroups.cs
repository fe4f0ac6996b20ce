/*
 * Accepts every newsgroup, whatever its name or categories, shown with a newspaper icon and the
 * localized "all" label.
 */
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// Every group.
	/// </summary>
	public class NewsgroupFilterAllGroups : NewsgroupFilter
	{
		public override bool Filter(Newsgroup group, bool isNew)
		{
			return true;
		}

		public override XImage GetIcon()
		{
			return XImage.Newspaper;
		}

		public override string ToString()
		{
			return XResource.Section("Newsgroup Filter")["all"];
		}
	}
}
