namespace NntpApp.nntp
{
	/// <summary>
	/// The groups the user subscribed to.
	/// </summary>
	public class NewsgroupFilterSubscribed : NewsgroupFilter
	{
		public NewsgroupFilterSubscribed() : base(NntpApp.util.XResource.Section("Newsgroup Filter")["subscribed"]) {}

		protected override bool Matches(Newsgroup group)
		{
			return NewsgroupList.Subscribed.Contains(group.Name);
		}

		public override string GetIcon()
		{
			return "scroll.png";
		}
	}
}
