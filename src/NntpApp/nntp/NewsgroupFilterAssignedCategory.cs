using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// The groups assigned to some category of the user.
	/// </summary>
	public class NewsgroupFilterAssignedCategory : NewsgroupFilter
	{
		public override bool Filter(Newsgroup group, bool isNew)
		{
			foreach (NewsgroupList.Category c in NewsgroupList.Subscribed.CategoriesFiltered)
				if (c.Newsgroups.Contains(group.Name)) return true;
			return false;
		}

		public override XImage GetIcon()
		{
			return XImage.Folder;
		}

		public override string ToString()
		{
			return XResource.Section("Newsgroup Filter")["category"];
		}
	}
}
