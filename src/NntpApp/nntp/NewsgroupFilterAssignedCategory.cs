namespace NntpApp.nntp
{
	/// <summary>
	/// The groups assigned to some category of the user.
	/// </summary>
	public class NewsgroupFilterAssignedCategory : NewsgroupFilter
	{
		public NewsgroupFilterAssignedCategory() : base(NntpApp.util.XResource.Section("Newsgroup Filter")["category"]) {}

		protected override bool Matches(Newsgroup group)
		{
			foreach (NewsgroupList.Category c in NewsgroupList.Subscribed.CategoriesFiltered)
				if (c.Newsgroups.Contains(group.Name)) return true;
			return false;
		}

		public override string GetIcon()
		{
			return "folder.png";
		}
	}
}
