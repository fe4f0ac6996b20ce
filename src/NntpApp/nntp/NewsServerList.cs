namespace NntpApp.nntp
{
	public class NewsServerList
	{
	}
}
