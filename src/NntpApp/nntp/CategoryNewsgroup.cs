using NntpApp.nntp.server;

namespace NntpApp.nntp
{
	/// <summary>
	/// A category shown in the place of a newsgroup: its threads are those of the category's groups.
	/// </summary>
	public class CategoryNewsgroup : Newsgroup
	{
		public NewsgroupList.Category Category;

		public CategoryNewsgroup(NewsgroupList.Category category)
			: base(category == null ? null : category.Name)
		{
			Category = category;
		}

		public bool IsSystemCategory
		{
			get { return Category is SystemCategory; }
		}

		public SystemCategory GetSystemCategory()
		{
			return Category as SystemCategory;
		}
	}
}
