namespace NntpApp.nntp
{
	public class NewsgroupCompare
	{
	}
}
