namespace NntpApp.nntp
{
	public class NewsgroupFilter
	{
	}
}
