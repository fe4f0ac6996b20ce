namespace NntpApp.nntp
{
	/// <summary>
	/// Every discussion group (no binaries).
	/// </summary>
	public class NewsgroupFilterText : NewsgroupFilter
	{
		public NewsgroupFilterText() : base(NntpApp.util.XResource.Section("Newsgroup Filter")["all_text"]) {}

		protected override bool Matches(Newsgroup group)
		{
			return !IsBinary(group);
		}

		public override string GetIcon()
		{
			return "type_text.png";
		}
	}
}
