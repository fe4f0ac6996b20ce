namespace NntpApp.nntp
{
	public class NewsgroupFilterAllGroups
	{
	}
}
