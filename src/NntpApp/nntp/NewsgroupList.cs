namespace NntpApp.nntp
{
	public class NewsgroupList
	{
	}
}
