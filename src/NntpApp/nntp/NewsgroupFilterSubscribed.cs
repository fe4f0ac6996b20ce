/*
 * Admits a group only when NewsgroupList.Subscribed holds one of exactly the same name, compared
 * case-sensitively; isNew plays no part.
 */
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// The groups the user subscribed to.
	/// </summary>
	public class NewsgroupFilterSubscribed : NewsgroupFilter
	{
		public override bool Filter(Newsgroup group, bool isNew)
		{
			return NewsgroupList.Subscribed.Contains(group.Name);
		}

		public override XImage GetIcon()
		{
			return XImage.Scroll;
		}

		public override string ToString()
		{
			return XResource.Section("Newsgroup Filter")["subscribed"];
		}
	}
}
