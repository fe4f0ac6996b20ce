namespace NntpApp.nntp
{
	/// <summary>
	/// Every group.
	/// </summary>
	public class NewsgroupFilterAllGroups : NewsgroupFilter
	{
		public NewsgroupFilterAllGroups() : base(NntpApp.util.XResource.Section("Newsgroup Filter")["all"]) {}

		protected override bool Matches(Newsgroup group)
		{
			return true;
		}

		public override string GetIcon()
		{
			return "type_all.png";
		}
	}
}
