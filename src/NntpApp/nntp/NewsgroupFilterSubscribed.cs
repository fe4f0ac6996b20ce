namespace NntpApp.nntp
{
	public class NewsgroupFilterSubscribed
	{
	}
}
