namespace NntpApp.nntp
{
	public class NewsServerAddress
	{
	}
}
