namespace NntpApp.nntp
{
	/// <summary>
	/// Every group that carries binaries.
	/// </summary>
	public class NewsgroupFilterAllBinary : NewsgroupFilter
	{
		public NewsgroupFilterAllBinary() : base(NntpApp.util.XResource.Section("Newsgroup Filter")["all_binary"]) {}

		protected override bool Matches(Newsgroup group)
		{
			return IsBinary(group);
		}

		public override string GetIcon()
		{
			return "type_compressed.png";
		}
	}
}
