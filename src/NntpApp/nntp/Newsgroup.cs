namespace NntpApp.nntp
{
	public class Newsgroup
	{
	}
}
